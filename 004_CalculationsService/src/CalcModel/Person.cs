/*
 * Holds a person's id, number, name and open and reserved amounts; ToString renders first name,
 * last name and number in the form "First Last (42)".
 */
namespace CalculationsService.CalcModel
{
    public class Person
    {
        public string IdPerson { get; set; }
        public int PersonNo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public decimal OpenAmount { get; set; }
        public decimal ReservedAmount { get; set; }

        public int IdPersonInt { get; set; }

        public override string ToString()
        {
            return $"{FirstName} {LastName} ({PersonNo})";
        }
    }
}
