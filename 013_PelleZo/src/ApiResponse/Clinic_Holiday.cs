/*
 * Describes a holiday as seen by one clinic: its name, celebrated and mandatory flags, and the
 * list of dates it falls on.
 */
using System;
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class Clinic_Holiday
    {
        public string IdClinic { get; set; }

        public int IdHoliday { get; set; }

        public bool IsCelebrated { get; set; }

        public bool IsMandatory { get; set; }

        public string Name { get; set; }

        public List<DateTime> Dates { get; set; }
    }
}
