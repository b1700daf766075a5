/*
 * Builds police-scanner phrases as space-separated lists of audio sound names for callers to play.
 * Most phrases are assembled once in static field initializers, which run in declaration order the
 * first time the class is used, mixing fixed words with random picks from small lists and with
 * Handler.unit. PlayAudio and Code4 only return those prebuilt strings, while Report and Respond
 * make a fresh pick on every call. Because the initializers call Report and Respond and index
 * helper lists, every list must be declared above the first string that uses it.
 */
using System;
using System.Collections.Generic;

namespace UnsafeCallouts
{
    internal static class Scanner
    {
        /// <summary>
        /// Declared first because every later initializer that picks at random reads it; placed
        /// below them it would still be null when they run.
        /// </summary>
        private static Random rnd = new Random();
        private static string code4 = "ATTENTION_ALL_UNITS WE_ARE_CODE_4 NO_FURTHER_UNITS_REQUIRED";

        private static List<string> suspect_wasted_list = new List<string>()
        {
            "SUSPECT_WASTED_01",
            "SUSPECT_WASTED_02",
        };

        /// <summary>
        /// Chosen once at class initialization: rnd.Next(2) gives 0 or 1, and that same ending
        /// comes back from every later Code4(SuspectWasted) call.
        /// </summary>
        private static string suspect_wasted = "ATTENTION_ALL_UNITS WE_ARE_CODE_4 " +
            $"{suspect_wasted_list[rnd.Next(suspect_wasted_list.Count)] } NO_FURTHER_UNITS_REQUIRED";

        private static List<string> suspect_arrested_list = new List<string>()
        {
            "SUSPECT_APPREHENDED_01",
            "SUSPECT_APPREHENDED_02",
            "SUSPECT_ARRESTED",
            "SUSPECT_IN_CUSTODY",
        };

        /// <summary>
        /// Next(4) picks an index from 0 to 3 among the four endings, again once for the lifetime
        /// of the class.
        /// </summary>
        private static string suspect_arrested = "ATTENTION_ALL_UNITS WE_ARE_CODE_4 " +
            $"{suspect_arrested_list[rnd.Next(suspect_arrested_list.Count)] } NO_FURTHER_UNITS_REQUIRED";

        private static string[] suspect_eluded_list = new string[3]
        {
           "SUSPECT_ELUDED_01",
           "SUSPECT_ELUDED_02",
           "SUSPECT_ELUDED_03",
        };

        private static string[] suspect_eluded_02_list = new string[3]
        {
           "SUSPECT_ELUDED_04",
           "SUSPECT_ELUDED_05",
           "SUSPECT_ELUDED_06",
        };

        /// <summary>
        /// Two independent picks from three entries each give nine possible pairings. Unlike the
        /// other Code 4 phrases, this one has no WE_ARE_CODE_4 or NO_FURTHER_UNITS_REQUIRED part.
        /// </summary>
        private static string suspect_eluded = "ATTENTION_THIS_IS_DISPATCH_HIGH " +
            $"{suspect_eluded_list[rnd.Next(suspect_eluded_list.Length)] } " +
            $"{suspect_eluded_02_list[rnd.Next(suspect_eluded_02_list.Length)]}";

        /// <summary>
        /// These pools and the response-code pools below sit above dangerous_fight because the
        /// Report and Respond calls in its initializer index them; declared later, they would be
        /// null at that point and the class initializer would throw.
        /// </summary>
        private static List<string> officers_report = new List<string>()
        {
           "WE_HAVE_01",
           "WE_HAVE_02",
           "OFFICERS_REPORT",
           "UNITS_REPORTING",
        };

        private static List<string> citizens_report = new List<string>()
        {
           "WE_HAVE_01",
           "WE_HAVE_02",
           "CITIZENS_REPORT",
        };

        private static List<string> we_have = new List<string>()
        {
           "WE_HAVE_01",
           "WE_HAVE_02",
        };

        private static List<string> code99 = new List<string>()
        {
           "ALL_UNITS_RESPOND_CODE_99_EMERGENCY",
           "CODE_99_ALL_UNITS_RESPOND",
        };

        private static List<string> code3 = new List<string>()
        {
           "RESPOND_CODE_3",
           "UNITS_RESPOND_CODE_3",
        };

        private static List<string> code2 = new List<string>()
        {
           "RESPOND_CODE_2",
           "UNITS_RESPOND_CODE_2",
        };

        /// <summary>
        /// Handler.unit is read here, at class initialization, so the phrase holds whatever unit
        /// string Handler had then. A later change in Handler does not reach this phrase or the
        /// other DISPATCH_CALLING_UNIT phrases.
        /// </summary>
        private static string dangerous_fight = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.CitizensReport)} " +
            "CRIME_DISTURBING_THE_PEACE_01 " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code3)}";

        private static List<string> resisting_arrest_list = new List<string>()
        {
            "CRIME_RESIST_ARREST_02",
            "CRIME_RESIST_ARREST_04",
        };

        /// <summary>
        /// Example build: Report might give "OFFICERS_REPORT", the list pick
        /// "CRIME_RESIST_ARREST_04" and Respond "RESPOND_CODE_3", giving "ATTENTION_ALL_UNITS
        /// OFFICERS_REPORT CRIME_RESIST_ARREST_04 IN_OR_ON_POSITION RESPOND_CODE_3".
        /// </summary>
        private static string resisting_arrest = "ATTENTION_ALL_UNITS " +
            $"{Report(ReportType.OfficersReport)} " +
            $"{resisting_arrest_list[rnd.Next(resisting_arrest_list.Count)]} " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code3)}";

        private static string shots_fired = "ATTENTION_ALL_UNITS " +
            $"{Report(ReportType.OfficersReport)} " +
            "CRIME_SHOTS_FIRED_01 " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code99)}";

        private static List<string> shots_fired_officer_list = new List<string>()
        {
            "CRIME_SHOTS_FIRED_AT_AN_OFFICER_01",
            "CRIME_SHOTS_FIRED_AT_AN_OFFICER_02",
            "CRIME_SHOTS_FIRED_AT_AN_OFFICER_03",
        };

        private static string shots_fired_officer = "ATTENTION_ALL_UNITS " +
            $"{Report(ReportType.OfficersReport)} " +
            $"{shots_fired_officer_list[rnd.Next(shots_fired_officer_list.Count)]} " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code99)}";

        private static string anpr_drug_dealer_car = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.WeHave)} " +
            "CRIME_PERSON_TRANSPORTING_NARCOTICS_01 " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code2)}";

        private static List<string> assault_on_a_police_officer_list = new List<string>()
        {
            "CRIME_ASSAULT_PEACE_OFFICER_01",
            "CRIME_ASSAULT_PEACE_OFFICER_03",
        };

        private static string assault_on_a_police_officer = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.OfficersReport)} " +
            $"{assault_on_a_police_officer_list[rnd.Next(0, assault_on_a_police_officer_list.Count)]} " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code99)}";

        private static string homicide = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.CitizensReport)} " +
            "HOMICIDE " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code3)}";

        private static string disagreement = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.CitizensReport)} " +
            "CRIME_DISTURBING_THE_PEACE_01 " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code2)}";

        private static string assault_with_a_deadly_weapon = "ATTENTION_ALL_UNITS " +
            $"{Report(ReportType.OfficersReport)} " +
            "CRIME_ASSAULT_WITH_A_DEADLY_WEAPON_01 " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code99)}";

        private static string assault = "ATTENTION_ALL_UNITS " +
            $"{Report(ReportType.OfficersReport)} " +
            "CRIME_ASSAULT_01 " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code3)}";

        private static List<string> gunfire_reported_list = new List<string>()
        {
            "CRIME_GUNFIRE_01",
            "CRIME_GUNFIRE_02",
            "CRIME_GUNFIRE_03",
        };

        /// <summary>
        /// Draws from resisting_arrest_list again, independently of resisting_arrest, so the two
        /// phrases can carry different entries; the gunfire pick sits after the position word and
        /// before the Code 99 request.
        /// </summary>
        private static string armed_pursuit = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.OfficersReport)} " +
            $"{resisting_arrest_list[rnd.Next(resisting_arrest_list.Count)]} " +
            "IN_OR_ON_POSITION " +
            $"{gunfire_reported_list[rnd.Next(gunfire_reported_list.Count)]} " +
            $"{Respond(ResponseType.Code99)}";

        private static List<string> dui_description = new List<string>()
        {
            "APPARENTLY_UNDER_THE_INFLUENCE_OF_NARCOTICS",
            "POSSIBLY_UNDER_THE_INFLUENCE_OF_NARCOTICS",
        };

        /// <summary>
        /// Returned for Crime.PersonCarryingAWeapon; it puts one of two narcotics descriptions
        /// between the crime and the position.
        /// </summary>
        private static string person_carrying_a_machete = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.CitizensReport)} " +
            "CRIME_SUSPECT_ARMED_AND_DANGEROUS " +
            $"{dui_description[rnd.Next(dui_description.Count)]} " +
            "IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code3)}";

        private static string[] domestic_disturbance_arr = new string[2]
        {
            "CRIME_DOMESTIC_DISTURBANCE_01",
            "CRIME_DOMESTIC_DISTURBANCE_02",
        };

        private static string violation_of_protective_order = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.WeHave)} " +
            $"{domestic_disturbance_arr[rnd.Next(domestic_disturbance_arr.Length)]} " +
            $"IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code3)}";

        /// <summary>
        /// The only crime phrase with no response code: it ends at IN_OR_ON_POSITION.
        /// </summary>
        private static string wanted_felon_on_the_loose = "ATTENTION_ALL_UNITS " +
            $"{Report(ReportType.WeHave)} " +
            "CRIME_WANTED_FELON_ON_THE_LOOSE " +
            "IN_OR_ON_POSITION";

        private static string[] suspect_is = new string[]
        {
            "SUSPECT_IS_01",
            "SUSPECT_IS_02",
            "SUSPECT_IS_03",
        };

        /// <summary>
        /// The suspect_is pick uses Handler.rnd rather than this class's rnd, so it draws from
        /// Handler's generator during this class's initialization.
        /// </summary>
        private static string pursuit_intervention = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.OfficersReport)} " +
            $"{resisting_arrest_list[rnd.Next(resisting_arrest_list.Count)]} " +
            "IN_OR_ON_POSITION " +
            $"{suspect_is[Handler.rnd.Next(suspect_is.Length)]} " +
            "DOING_OVER_100MPH " +
            $"{Respond(ResponseType.Code3)}";

        private static string person_threatening_an_officer_with_a_firearm = "DISPATCH_CALLING_UNIT " +
            $"{Handler.unit} " +
            $"{Report(ReportType.WeHave)} " +
            "CRIME_SUSPECT_THREATENING_AN_OFFICER_WITH_A_FIREARM " +
            $"IN_OR_ON_POSITION " +
            $"{Respond(ResponseType.Code99)}";

        public enum Code4Type
        {
            Code4,
            SuspectWasted,
            SuspectArrested,
            SuspectEluded,
        }

        public enum Crime
        {
            DangerousFight,
            ResistingArrest,
            ShotsFired,
            ShotsFired_Officer,
            ANPR_DrugDealerCar,
            AssaultOnAPoliceOfficer,
            Homicide,
            Disagreement,
            AssaultWithADeadlyWeapon,
            Assault,
            ArmedPursuit,
            PersonCarryingAWeapon,
            ViolationOfProtectiveOrder,
            WantedFelonOnTheLoose,
            PursuitIntervention,
            PersonThreateningAnOfficerWithAFirearm,
        }

        /// <summary>
        /// Maps each of the sixteen Crime values to its prebuilt phrase. A value outside the enum,
        /// such as a cast integer, matches no case and returns the empty string.
        /// </summary>
        public static string PlayAudio(Crime crime)
        {
            string output = "";

            switch (crime)
            {
                case Crime.DangerousFight:
                    output = dangerous_fight;
                    break;
                case Crime.ResistingArrest:
                    output = resisting_arrest;
                    break;
                case Crime.ShotsFired:
                    output = shots_fired;
                    break;
                case Crime.ShotsFired_Officer:
                    output = shots_fired_officer;
                    break;
                case Crime.ANPR_DrugDealerCar:
                    output = anpr_drug_dealer_car;
                    break;
                case Crime.AssaultOnAPoliceOfficer:
                    output = assault_on_a_police_officer;
                    break;
                case Crime.Homicide:
                    output = homicide;
                    break;
                case Crime.Disagreement:
                    output = disagreement;
                    break;
                case Crime.AssaultWithADeadlyWeapon:
                    output = assault_with_a_deadly_weapon;
                    break;
                case Crime.Assault:
                    output = assault;
                    break;
                case Crime.ArmedPursuit:
                    output = armed_pursuit;
                    break;
                case Crime.PersonCarryingAWeapon:
                    output = person_carrying_a_machete;
                    break;
                case Crime.ViolationOfProtectiveOrder:
                    output = violation_of_protective_order;
                    break;
                case Crime.WantedFelonOnTheLoose:
                    output = wanted_felon_on_the_loose;
                    break;
                case Crime.PursuitIntervention:
                    output = pursuit_intervention;
                    break;
                case Crime.PersonThreateningAnOfficerWithAFirearm:
                    output = person_threatening_an_officer_with_a_firearm;
                    break;
            }

            return output;
        }

        public enum ReportType
        {
            OfficersReport,
            CitizensReport,
            WeHave,
        }

        /// <summary>
        /// Unlike the crime phrases, each call draws again: OfficersReport chooses among four
        /// entries, CitizensReport among three, WeHave between two. An unlisted value returns "".
        /// </summary>
        public static string Report(ReportType reportType)
        {
            string output = "";

            switch (reportType)
            {
                case ReportType.OfficersReport:
                    output = officers_report[rnd.Next(officers_report.Count)];
                    break;
                case ReportType.CitizensReport:
                    output = citizens_report[rnd.Next(citizens_report.Count)];
                    break;
                case ReportType.WeHave:
                    output = we_have[rnd.Next(we_have.Count)];
                    break;
            }

            return output;
        }

        public enum ResponseType
        {
           Code99,
           Code3,
           Code2,
        }

        /// <summary>
        /// Each response type has two wordings, and each call picks one at random; an unlisted
        /// value returns "".
        /// </summary>
        public static string Respond(ResponseType responseType)
        {
            string output = "";

            switch (responseType)
            {
                case ResponseType.Code99:
                    output = code99[rnd.Next(code99.Count)];
                    break;
                case ResponseType.Code3:
                    output = code3[rnd.Next(code3.Count)];
                    break;
                case ResponseType.Code2:
                    output = code2[rnd.Next(code2.Count)];
                    break;
            }

            return output;
        }

        /// <summary>
        /// code4 has no random part, and the other three cases return strings fixed at class
        /// initialization, so repeated calls give the same words.
        /// </summary>
        public static string Code4(Code4Type code4Type)
        {
            string output = "";

            switch (code4Type)
            {
                case Code4Type.Code4:
                    output = code4;
                    break;
                case Code4Type.SuspectWasted:
                    output = suspect_wasted;
                    break;
                case Code4Type.SuspectArrested:
                    output = suspect_arrested;
                    break;
                case Code4Type.SuspectEluded:
                    output = suspect_eluded;
                    break;
            }

            return output;
        }
    }
}
