/*
 * Rounds money amounts: treatment line amounts to whole cents with halves going away from zero,
 * and totals to the nearest 0.05.
 */
using PelleZo.ApiResponse;
using System;

namespace SELRELIA.Library.Utils
{
    //EXCEL : round(5.50658465600001;2) result: 5.51

    //EXCEL 
    //=MROUND(F13*18;20)/18
    //=MROUND(D16*20;20)/20

    // AwayFromZero : Math.Round(4,5) = 5   Math.Round(5,5) = 6   Math.Round(6,5) = 7   Math.Round(7,5) = 8
    public static class FinanceCalcManager
    {
        //8.965 => 8.97 
        public static decimal RoundTreatmentLineAmount(decimal amount)
        {
            return Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        }

        // 347.935  => 347.95   |   17.884999999999998 => 17.90
        public static decimal RoundTotal(decimal amount)
        {
            // Rounding the amount times 20 to a whole number snaps it to a 0.05 step: 347.935 × 20
            // = 6958.7, rounded 6959, divided by 20 gives 347.95.
            decimal x = Math.Round(amount * 20, MidpointRounding.AwayFromZero) / 20;
            // x is already a multiple of 0.05, and adding 0.00m gives it at least two decimal
            // places, so 17.9 comes out as 17.90.
            return Math.Round(x, 2) + 0.00m;
        }
    }
}
