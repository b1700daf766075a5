// Stand-in for LSPDFR's personas: a ped's name, birthday and warrant.
using System;

namespace LSPD_First_Response.Engine.Scripting.Entities
{
    public enum Gender
    {
        Male,
        Female,
    }

    public class Persona
    {
        public Persona(string forename, string surname, Gender gender, DateTime birthday, string modelName)
        {
            Forename = forename;
            Surname = surname;
            Gender = gender;
            Birthday = birthday;
        }

        public string Forename { get; }

        public string Surname { get; }

        public Gender Gender { get; }

        public DateTime Birthday { get; }

        public bool Wanted { get; set; }

        /// <summary>
        /// The age in whole years that the birthday gives today.
        /// </summary>
        public int ModelAge
        {
            get
            {
                DateTime today = DateTime.Today;
                int age = today.Year - Birthday.Year;
                return Birthday.Date > today.AddYears(-age) ? age - 1 : age;
            }
        }
    }

    public static class PersonaHelper
    {
        private static readonly Random random = new Random();
        private static readonly string[] maleForenames = { "James", "Carlos", "Tyrone", "Dmitri", "Kevin" };
        private static readonly string[] femaleForenames = { "Maria", "Ashley", "Keisha", "Linda", "Mei" };
        private static readonly string[] surnames = { "Johnson", "Garcia", "Walker", "Nguyen", "Petrov" };

        public static Tuple<string, string> GetRandomName(Gender gender)
        {
            string[] forenames = gender == Gender.Female ? femaleForenames : maleForenames;
            return Tuple.Create(forenames[random.Next(forenames.Length)], surnames[random.Next(surnames.Length)]);
        }

        public static DateTime GetRandomBirthday()
        {
            return DateTime.Today.AddDays(-random.Next(18 * 365, 70 * 365));
        }
    }
}
