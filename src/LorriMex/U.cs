/*
 * Holds one process-wide set of unit multipliers and label helpers for moving between US customary
 * and SI units. SetToUS and SetToSI rewrite every static float factor in one pass. The factors
 * named after the active system become 1, and the others become the multiplier into the active
 * system, so multiplying by a field such as ft or m yields a value in whichever system is current.
 * IsUS and IsSI record which of the two calls ran last and steer GetUnitFromUS, GetUnitFromSI,
 * RoundBarNumber and BarNo2Area. SwapUnits, ConversionFactor, IsUSUnit and IsSIUnit work on unit
 * label strings, where trailing spaces keep apart SI labels that come from different US units. The
 * bar helpers map US bar numbers to SI bar sizes and give bar areas in mm^2 and bar diameters.
 */
using System;
using System.Collections.Generic;

namespace LorriMex {
    /* The global scoped LorriMex used to convert between US units and SI units */
    public static class U {
        /*Current Unit - use this boolean to determine what unit to display*/
        public static bool LoadUS = false;
        /// <summary>
        /// IsSI and IsUS are written only by SetToSI and SetToUS, which always set them to opposite
        /// values. Both start false. While neither method has run, GetUnitFromUS and GetUnitFromSI
        /// both swap their label, and BarNo2Area and RoundBarNumber take their non-US branches.
        /// </summary>
        public static bool IsSI = false; // internal check
        public static bool IsUS = false; // internal check
        /*Length*/
        public static float ft; //meter
        public static float yds; //meter
        public static float ft2; //m^2
        public static float ft3; //m^3
        public static float yd3; //m^3
        public static float ft_per_sec; //meter per second
        public static float mph; //kph
        /*Reinfocement*/
        public static float inch; //mm
        public static float psf; //kPa
        public static float psi; //kPa
        public static float ksi; //MPa
        public static float ksf; //kPa
        public static float pcf; //kN/m^3
        /*Rate of Change*/
        public static float in_per_sec; //mm/s
        public static float in_per_sec2; //mm/sec^2
        public static float ft_per_sec2; //m/sec^2
        public static float in_per_min; //mm/min
        public static float in_per_min2; //mm/min^2
        /*Area*/
        public static float in2; //mm^2
        public static float in2_per_ft;  // mm^2/m
        /* Force */
        public static float lbf_per_ft;  // N/m
        public static float ft_lbf_per_ft;  // N-m/m
        public static float ft_lbf;  // J
        public static float kip;  // kN
        public static float kip_per_ft;  // kN/m
        public static float kip_ft_per_ft;  // kN-m/m
        /* Mass & Density */
        public static float gr;  // mg
        public static float lb;  // kg
        public static float lbf;  // N
        public static float lbm;  // kg
        public static float lbm_per_ft3;  // kg/m3
        /* Stiffness & Energy */
        public static float kip_per_in;  // kN/mm
        public static float ft_kips;  // kJ
        /* Price */
        public static float dollars_per_lb; // $/kg
        public static float dollars_per_ft; // $/m
        public static float dollars_per_ft2; // $/m^2
        public static float dollars_per_ft3; // $/m^3
        public static float dollars_per_yd3; // $/m^3
        /* Others */
        public static float bar_number_us; // Bar #
        /// <summary>
        /// hr_per_ft2 always receives the same value as dollars_per_ft2 in both SetTo methods,
        /// since both are quantities divided by an area.
        /// </summary>
        public static float hr_per_ft2;  // hr/ft2 = hr/m2
        public static float deg_F; // Celsius

        //SI conversions
        //lengths
        public static float m; //ft
        public static float m2; //ft^2
        public static float m3; //ft^3
        public static float m_per_sec; //ft/s
        public static float kph; //mph
        public static float mm; //in
        public static float mm_per_sec; //in/s
        public static float mm_per_sec2; //in/s^2
        public static float m_per_sec2; //ft/s^2
        public static float mm_per_min; //in/min
        public static float mm_per_min2; //in/min^2
        public static float mm_1; // in^-1;
        public static float Pa;//psf
        public static float kPa;//psf
        public static float kPa_ksf;//ksf
        public static float kPa_psf;//psf
        public static float MPa;//psi
        public static float kN_per_m3;// pcf
        public static float mm2; // in^2
        public static float J; // ft-lbf
        public static float N_per_m; // lbf/ft
        public static float N_m_per_m; // ft-lbf/ft
        public static float kN_m_per_m; // kip-ft/ft
        public static float kN;  // kip
        public static float N; // lbf
        public static float mg;  // gr
        public static float kg;  // lbm
        public static float kg_per_m3;  // lbm/ft^3
        public static float mm2_per_m;  // in^2/ft
        public static float kN_per_m;  // kip/ft
        public static float kN_per_mm;  // kip/in
        public static float kJ;  // ft-kips
        /* Price */
        public static float dollars_per_kg; // $/lb
        public static float dollars_per_m; // $/ft
        public static float dollars_per_m2; // $/ft^2
        public static float dollars_per_m3; // $/ft^3
        /* Otheres */
        public static float bar_number_si; // Bar #
        public static float hr_per_m2; // hr/ft^2
        public static float deg_C; // ^o_F

        // Dictionaries for US to SI and SI to US Converstion
        private static Dictionary<string, int> mod_US2SI;
        private static Dictionary<string, int> mod_US2SIns2;
        private static Dictionary<string, int> mod_US2SIns3;
        private static Dictionary<string, int> mod_US2SIns4;

        /// <summary>
        /// Switches to US output: every US-named factor becomes 1, and every SI-named factor
        /// becomes the multiplier from that SI unit to its US partner.
        /// </summary>
        public static void SetToUS() {

            IsSI = false;
            IsUS = true;

            // temp is reused for groups of fields that share one value and is reassigned before
            // each group, so moving a field across a reassignment silently changes its factor.
            float temp = 1f;

            deg_F = temp;
            hr_per_ft2 = temp;
            bar_number_us = temp;
            dollars_per_yd3 = temp;
            dollars_per_ft3 = temp;
            dollars_per_ft2 = temp;
            dollars_per_ft = temp;
            dollars_per_lb = temp;
            ft_kips = temp;
            kip_ft_per_ft = temp;
            kip_per_ft = temp;
            kip_per_in = temp;
            in2_per_ft = temp;

            lbm_per_ft3 = temp;
            lbm = temp;
            lb = temp;
            gr = temp;
            lbf = temp;
            kip = temp;
            ft_lbf = temp;
            ft_lbf_per_ft = temp;
            lbf_per_ft = temp;
            in2 = temp;
            in_per_min2 = temp;
            in_per_min = temp;
            ft_per_sec2 = temp;
            in_per_sec2 = temp;
            in_per_sec = temp;
            pcf = temp;
            ksi = temp;
            ksf = temp;
            psi = temp;
            psf = temp;
            inch = temp;
            mph = temp;
            ft_per_sec = temp;
            yd3 = temp;
            ft3 = temp;
            ft2 = temp;
            yds = temp;
            ft = temp;

            // 3.28084 ft per m also serves the per-second and per-second-squared rates, since the
            // time part is the same in both systems. For example, 5 m/s × 3.28084 ≈ 16.4 ft/s.
            temp = 3.28084f;

            m_per_sec2 = temp;
            m_per_sec = temp;
            m = temp;
            // 0.6213712 mi per km is the inverse of the 1.609344 that SetToSI stores in mph.
            kph = 0.6213712f;
            // Area and volume factors are the reciprocals of RMath.Sqr and RMath.Cube of 0.3048 m
            // per ft, giving ft^2 per m^2 and ft^3 per m^3.
            m2 = 1f / RMath.Sqr(0.3048f);
            m3 = 1f / RMath.Cube(0.3048f);

            // 0.03937008 in per mm is 1 / 25.4 and covers mm and every mm-based rate.
            temp = 0.03937008f;

            mm_per_min2 = temp;
            mm_per_min = temp;
            mm_per_sec2 = temp;
            mm_per_sec = temp;
            mm = temp;
            // mm_1 is a per-millimetre quantity, so its factor runs the other way: 1 per mm equals
            // 25.4 per in.
            mm_1 = 25.4f;
            Pa = 0.020885417f;
            kPa = 0.14503768f;
            kPa_ksf = 0.020885417f;
            kPa_psf = 20.885416f;
            MPa = 0.14503768f;
            kN_per_m3 = 6.365899f;
            mm2 = 0.0015500032f;
            N_per_m = 0.06852178f;

            // 0.22480904 lbf per N is shared by the four force fields below it.
            temp = 0.22480904f;

            N = temp;
            kN = temp;
            kN_m_per_m = temp;
            N_m_per_m = temp;
            J = 0.7375622f;
            mg = 0.015432358f;
            kg = 2.2050717f;
            kg_per_m3 = 0.062427975f;
            // This is the reciprocal of the 2116.7 that SetToSI stores in in2_per_ft, about 1 /
            // 2116.7.
            mm2_per_m = 0.00047243352f;
            kN_per_mm = 5.71037f;
            kN_per_m = 0.068522f;
            kJ = 0.7375719f;
            // Price factors run opposite to length factors. A price per kg times 0.45454544 kg per
            // lb gives a price per lb, and a price per m times 0.3048 m per ft gives a price per
            // ft, so $10/m becomes $3.048/ft.
            dollars_per_kg = 0.45454544f;
            dollars_per_m = 0.3048f;
            // One chained assignment gives hr_per_m2 and dollars_per_m2 the same per-area factor.
            hr_per_m2 = dollars_per_m2 = RMath.Sqr(0.3048f);
            dollars_per_m3 = RMath.Cube(0.3048f);
            // This value times the bar_number_us that SetToSI stores is about 1 (0.3175 ×
            // 3.1496062).
            bar_number_si = 0.3175f;
            // deg_F and deg_C stay 1, so temperature is never scaled by these factors. An offset
            // conversion cannot be written as a single multiplier.
            deg_F = 1f;
            deg_C = 1f;
        }
        /// <summary>
        /// Mirror of SetToUS: each US-named factor becomes the multiplier into its SI unit, and the
        /// final block resets every SI-named factor to 1.
        /// </summary>
        public static void SetToSI() {

            IsSI = true;
            IsUS = false;

            // dollars_per_ft is 3.28084 rather than 0.3048 because a price per foot times feet per
            // metre gives a price per metre. For example, $2/ft × 3.28084 ≈ $6.56/m.
            dollars_per_ft = 3.28084f;
            //meters
            float temp = 0.3048f;
            ft_per_sec2 = temp;
            ft_per_sec = temp;
            ft = temp;
            //meters
            yds = 0.9144f;
            // hr_per_ft2 and dollars_per_ft2 share one factor, the reciprocal of the ft2 factor
            // set on the next line.
            hr_per_ft2 = dollars_per_ft2 = 1f / RMath.Sqr(0.3048f);
            ft2 = RMath.Sqr(0.3048f);
            dollars_per_ft3 = 1f / RMath.Cube(0.3048f);
            // A cubic yard is 27 cubic feet. yd3 is therefore about 0.764555 m^3, and the $/yd^3
            // factor is the $/ft^3 factor divided by 27.
            dollars_per_yd3 = dollars_per_ft3 / 27f;
            ft3 = RMath.Cube(0.3048f);
            yd3 = ft3 * 27f;

            // 1.609344 km per mile, the inverse of the kph factor in SetToUS.
            mph = 1.609344f;

            // 25.4 mm per in covers inch and every inch-based rate.
            temp = 25.4f;

            in_per_min2 = temp;
            in_per_min = temp;
            in_per_sec2 = temp;
            in_per_sec = temp;
            inch = temp;

            // ksf is 1000 × psf (47.8803 against 0.0478803). psi and ksi get the same 6.89476, so
            // psi lands in kPa and ksi in MPa, per the field comments.
            psf = 0.0478803f;
            ksf = 47.8803f;
            ksi = 6.89476f;
            psi = 6.89476f;
            // 0.157087 is the psf factor 0.0478803 × 3.28084, turning pounds per cubic foot into
            // kN/m^3.
            pcf = 0.157087f;
            in2 = 645.16f;

            lbf_per_ft = 14.5939f;

            // 4.44822 is shared by lbf, kip, kip_ft_per_ft and ft_lbf_per_ft. For kip it gives kN
            // per kip, the same ratio as N per lbf scaled by 1000 on both sides.
            temp = 4.44822f;

            lbf = temp;
            kip_ft_per_ft = temp;
            kip = temp;
            ft_lbf_per_ft = temp;
            ft_lbf = 1.3558179f;
            gr = 64.79891f;
            // lb and lbm receive one value through a chained assignment.
            lb = lbm = 0.4535f;
            lbm_per_ft3 = 16.01846f;
            // 2116.7 is 645.16 mm^2 per in^2 × 3.28084 ft per m, about 2116.67. So 0.5 in^2/ft
            // gives about 1058 mm^2/m.
            in2_per_ft = 2116.7f;

            // kip_per_in is 4.44822 / 25.4 ≈ 0.17512 kN/mm per kip/in, and kip_per_ft is 4.44822 ×
            // 3.28084 ≈ 14.5939 kN/m per kip/ft.
            kip_per_in = 0.17512f;
            kip_per_ft = 14.593853f;
            ft_kips = 1.3558f;

            dollars_per_lb = 2.2f;
            bar_number_us = 3.1496062f;

            // The closing block resets every SI-named factor to 1, along with deg_F.
            temp = 1f;
            deg_F = temp;
            deg_C = temp;
            hr_per_m2 = temp;
            bar_number_si = temp;
            dollars_per_m3 = temp;
            dollars_per_m2 = temp;
            dollars_per_m = temp;
            dollars_per_kg = temp;
            kJ = temp;
            kN_per_m = temp;
            kN_per_mm = temp;
            mm2_per_m = temp;
            kg_per_m3 = temp;
            kg = temp;
            mg = temp;
            N = temp;
            kN = temp;
            J = temp;
            kN_m_per_m = temp;
            N_m_per_m = temp;
            N_per_m = temp;
            mm2 = temp;
            kN_per_m3 = temp;
            MPa = temp;
            kPa_ksf = temp;
            kPa_psf = temp;
            kPa = temp;
            Pa = temp;
            mm_per_min2 = temp;
            mm_per_min = temp;
            mm_per_sec2 = temp;
            mm_per_sec = temp;
            mm_1 = temp;
            mm = temp;
            kph = temp;
            m_per_sec2 = temp;
            m_per_sec = temp;
            m3 = temp;
            m2 = temp;
            m = temp;
        }
        /// <summary>
        /// Returns the label to show for a quantity whose base label is US: unchanged in US mode,
        /// otherwise swapped, so after SetToSI "ft" becomes "m". Before either SetTo call IsUS is
        /// false, so the label is swapped.
        /// </summary>
        public static string GetUnitFromUS( string usUnit ) {
            return IsUS ? usUnit : SwapUnits( usUnit );
        }

        /// <summary>
        /// Same as GetUnitFromUS from the SI side: after SetToUS, "kPa" comes back as "psf".
        /// </summary>
        public static string GetUnitFromSI( string siUnit ) {
            return IsSI ? siUnit : SwapUnits( siUnit );
        }

        /// <summary>
        /// Maps a US label to its SI partner and an SI label back to its US one. Null gives an
        /// empty string, and an unknown label is returned as is. Several SI labels carry one or two
        /// trailing spaces so the way back stays distinct: "yds" becomes "m " and returns to "yds",
        /// while "ft" becomes "m" and returns to "ft".
        /// </summary>
        public static string SwapUnits( string unit ) {

            if( unit == null )
                return string.Empty;

            // Matching is exact and case-sensitive, spaces included, so "Ft" or "ft " reach the
            // default.
            switch( unit ) {
                case "ft":
                    return "m";
                case "yds":
                    return "m ";
                case "ft^2":
                    return "m^2";
                case "ft^3":
                    return "m^3";
                case "yd^3":
                    return "m^3 "; //yd3 
                case "in":
                    return "mm";
                case "in/s":
                    return "mm/s";
                case "in/s^2":
                    return "mm/s^2";
                case "ft/s^2":
                    return "m/s^2";
                case "in/min":
                    return "mm/min";
                case "in/min^2":
                    return "mm/min^2";
                case "in^-1":
                    return "mm^-1";
                case "psf":
                    return "kPa";
                case "ksf":
                    return "kPa ";
                case "psi":
                    return "kPa  ";
                case "ksi":
                    return "MPa";
                case "pcf":
                    return "kN/m^3";
                case "in^2":
                    return "mm^2";
                case "lbf/ft":
                    return "N/m";
                case "ft-lbf/ft":
                    return "N-m/m";
                case "ft-lbf":
                    return "J";
                case "lbf":
                    return "N";
                case "gr":
                    return "mg";
                case "lbm":
                    return "kg";
                // "lb" and "lbm" both map to "kg", and "kg" swaps back to "lbm", so "lb" comes
                // back as "lbm" after two swaps.
                case "lb":
                    return "kg";
                case "lbm/ft^3":
                    return "kg/m^3";
                case "in^2_/ft":
                    return "mm^2_/m";
                case "kip/in":
                    return "kN/mm";
                case "kip/ft":
                    return "kN/m";
                case "kip":
                    return "kN";
                case "kip-ft/ft":
                    return "kN-m/m";
                case "ft-kips":
                    return "kJ";
                case "ft/s":
                    return "m/s";
                case "mph":
                    return "kph";
                case "$/ft":
                    return "$/m";
                case "$/ft^2":
                    return "$/m^2";
                case "$/ft^3":
                    return "$/m^3";
                // "$/yd^3" and "$/ft^3" both become "$/m^3", which swaps back to "$/ft^3".
                case "$/yd^3":
                    return "$/m^3"; //price/meter_cubed 
                case "$/lb":
                    return "$/kg";
                // The US bar label has a trailing space and the SI one has none, so "Bar # " and
                // "Bar #" swap into each other.
                case "Bar # ":
                    return "Bar #"; // bar_no_us 
                case "hr/ft^2":
                    return "hr/m^2";
                case "^o_F":
                    return "^o_C"; // Fahrenheit 

                // In a C# switch the position of default does not affect matching, so the SI cases
                // below it are still reached; default only catches labels that no case matches.
                default:
                    return unit;

                //SI CONVERSIONS
                case "m":
                    return "ft";
                case "m ":
                    return "yds";
                case "m^2":
                    return "ft^2";
                case "m^3":
                    return "ft^3";
                case "m^3 ":
                    return "yd^3";
                case "mm":
                    return "in";
                case "mm/s":
                    return "in/s";
                case "mm/s^2":
                    return "in/s^2";
                case "m/s^2":
                    return "ft/s^2";
                case "mm/min":
                    return "in/min";
                case "mm/min^2":
                    return "in/min^2";
                case "mm^-1":
                    return "in^-1";
                case "Pa":
                    return "psf";
                // Both "kPa" and "Pa" swap to "psf", while "kPa " and "kPa  " lead back to "ksf"
                // and "psi". "psf" itself swaps to plain "kPa".
                case "kPa":
                    return "psf"; // New
                case "kPa ":
                    return "ksf";
                case "kPa  ":
                    return "psi";//new
                case "MPa":
                    return "ksi";
                case "kN/m^3":
                    return "pcf";
                case "mm^2":
                    return "in^2";
                case "N/m":
                    return "lbf/ft";
                case "N-m/m":
                    return "ft-lbf/ft";
                case "J":
                    return "ft-lbf"; //NEW
                case "kN-m/m":
                    return "kip-ft/ft";
                case "N":
                    return "lbf"; //NEW
                case "mg":
                    return "gr";
                case "kg":
                    return "lbm";
                case "kg/m^3":
                    return "lbm/ft^3";
                case "mm^2_/m":
                    return "in^2_/ft";
                case "kN/mm":
                    return "kip/in";
                case "kN/m":
                    return "kip/ft";
                case "kN":
                    return "kip"; //NEW
                case "kJ":
                    return "ft-kips"; //NEW
                case "m/s":
                    return "ft/s";
                case "kph":
                    return "mph";
                case "$/m":
                    return "$/ft";
                case "$/m^2":
                    return "$/ft^2";
                case "$/m^3":
                    return "$/ft^3";
                case "$/kg":
                    return "$/lb";
                case "Bar #":
                    return "Bar # ";
                case "hr/m^2":
                    return "hr/ft^2";
                case "^o_C":
                    return "^o_F";
            }
        }

        /// <summary>
        /// Returns a multiplier that takes a value from the given label's unit to its SwapUnits
        /// partner, whatever IsUS or IsSI hold. US labels give the factor toward SI and SI labels
        /// the factor toward US. For "ft" it returns 0.3048, so 10 ft becomes 3.048 m, and for "m"
        /// it returns 3.28084. Labels with no case, including "^o_F" and "^o_C", fall through to 1.
        /// </summary>
        public static float ConversionFactor( string unit ) {
            // If the string is "null", it will return 1.0

            float _return = 1.0f; // Default return value

            if( unit != null ) {
                switch( unit ) {
                    //Length
                    case "mph":
                        return 1.609344f;
                    case "ft":
                    case "ft/s":
                    case "ft/s^2":
                        return 0.3048f;
                    case "yds":
                        return 0.9144f;
                    //Price
                    case "$/ft":
                        return 3.28084f;
                    case "ft^2":
                        return RMath.Sqr( 0.3048f );
                    case "$/ft^2":
                    case "hr/ft^2":
                        // Per-area prices and hours divide by the ft^2 factor, so $1/ft^2 is about
                        // $10.76/m^2.
                        return 1f / RMath.Sqr( 0.3048f );
                    case "ft^3":
                        return RMath.Cube( 0.3048f );
                    case "yd^3":
                        // A cubic yard is 27 ft^3, about 0.7646 m^3.
                        return RMath.Cube( 0.3048f ) * 27f;
                    case "$/ft^3":
                        return 1f / RMath.Cube( 0.3048f );
                    case "$/yd^3":
                        // This is 1 / (27 * 0.3048^3).
                        return 1f / RMath.Cube( 0.3048f ) / 27f;
                    //REINFORCING
                    case "in":
                        return 25.4f;
                    case "in/s":
                        return 25.4f;
                    case "in/s^2":
                        return 25.4f;
                    case "in/min":
                        return 25.4f;
                    case "in/min^2":
                        return 25.4f;
                    case "ksf":
                        return 47.8803f;
                    // ksi and psi share 6.89476, giving MPa from ksi and kPa from psi; only the
                    // target unit differs.
                    case "ksi":
                        return 6.89476f;
                    case "psi":
                        return 6.89476f;
                    case "psf":
                        return 0.0478803f;
                    case "pcf":
                        return 0.157087f;
                    case "in^2":
                        return 645.16f;
                    case "lbf/ft":
                        return 14.5939f;
                    case "ft-lbf/ft":
                        return 4.44822f;
                    case "ft-lbf":
                        return 1.3558179f;
                    case "kip":
                    case "kip-ft/ft":
                    case "lbf":
                        return 4.44822f;
                    case "gr":
                        return 64.79891f;
                    case "lb":
                    case "lbm":
                        return 0.4535f;
                    case "lbm/ft^3":
                        return 16.01846f;
                    case "in^2_/ft":
                        return 2116.7f;
                    case "kip/in":
                        return 0.17512f;
                    case "kip/ft":
                        return 14.593853f;
                    case "ft-kips":
                        return 1.3558f;
                    case "$/lb":
                        return 2.2f;
                    case "Bar # ":
                        return 3.1496062f;

                    // lengths
                    case "m":
                    case "m/s":
                    case "m/s^2":
                        return 3.28084f;
                    case "kph":
                        return 0.6213712f;
                    case "m ": // yds
                        // "m " is the SI label that comes from "yds", so it converts metres back
                        // to yards: 1 / 0.9144 ≈ 1.0936133.
                        return 1.0936133f;
                    case "m^2":
                        return 1f / RMath.Sqr( 0.3048f );
                    case "m^3":
                        return 1f / RMath.Cube( 0.3048f );
                    case "m^3 ": // yd^3
                        return 1f / RMath.Cube( 0.9144f );
                    case "mm":
                    case "mm/s":
                    case "mm/s^2":
                    case "mm/min":
                    case "mm/min^2":
                        return 0.03937008f;
                    case "mm^-1":
                        // mm^-1 to in^-1: 1 per mm is 25.4 per in.
                        return 25.4f;
                    case "Pa":
                        return 0.020885417f;
                    case "kPa":
                        // Plain "kPa" swaps to "psf", and 20.885416 psf per kPa matches that
                        // partner.
                        return 20.885416f;
                    case "kPa ": // ksf
                        return 0.020885417f;
                    case "kPa  ": // psi
                        return 0.14503768f;
                    case "MPa":
                        return 0.14503768f;
                    case "kN/m^3":
                        return 6.365899f;
                    case "mm^2":
                        return 0.0015500032f;
                    case "N/m":
                        return 0.06852178f;
                    case "N-m/m":
                        return 0.22480904f;
                    case "kN":
                        return 0.22480904f;
                    case "kN-m/m":
                        return 0.22480904f;
                    case "J":
                        return 0.7375622f;
                    case "N":
                        return 0.22480904f;
                    case "mg":
                        return 0.015432358f;
                    case "kg":
                        return 2.2050717f;
                    case "kg/m^3":
                        return 0.062427975f;
                    case "mm^2_/m":
                        return 0.00047243352f;
                    case "kN/mm":
                        return 5.71037f;
                    case "kN/m":
                        return 0.068522f;
                    case "kJ":
                        return 0.7375719f;
                    case "$/m":
                        return 0.3048f;
                    case "hr/m^2":
                    case "$/m^2":
                        return RMath.Sqr( 0.3048f );
                    case "$/m^3":
                        return RMath.Cube( 0.3048f );
                    case "$/kg":
                        // 0.45454544 is 1 / 2.2, the inverse of the "$/lb" factor above.
                        return 0.45454544f;
                    case "Bar #":
                        // 0.3175 is the reciprocal of the 3.1496062 returned for "Bar # ".
                        return 0.3175f;
                }
            }
            // _return is reached only when unit is null or matches no case.
            return _return;
        }

        //US ONLY UNITS
        public static bool IsUSUnit( string unit ) {

            // True only for the exact labels listed, including "^o_F" and "Bar # " with its
            // trailing space. Null or any other string, such as "ft " or "in^-1", gives false.
            if( unit != null ) {
                switch( unit ) {
                    case "mph":
                    case "ft":
                    case "ft/s":
                    case "ft/s^2":
                    case "yds":
                    case "$/ft":
                    case "ft^2":
                    case "$/ft^2":
                    case "hr/ft^2":
                    case "ft^3":
                    case "yd^3":
                    case "$/ft^3":
                    case "$/yd^3":
                    case "in":
                    case "in/s":
                    case "in/s^2":
                    case "in/min":
                    case "in/min^2":
                    case "psf":
                    case "ksf":
                    case "pcf":
                    case "ksi":
                    case "psi":
                    case "in^2":
                    case "lbf/ft":
                    case "lbf":
                    case "ft-lbf/ft":
                    case "ft-lbf":
                    case "kip-ft/ft":
                    case "kip":
                    case "gr":
                    case "lb":
                    case "lbm":
                    case "lbm/ft^3":
                    case "in^2_/ft":
                    case "kip/in":
                    case "kip/ft":
                    case "ft-kips":
                    case "$/lb":
                    case "Bar # ":

                    case "^o_F":

                        return true;
                }
            }
            return false;
        }
        // SI ONLY UNITS
        public static bool IsSIUnit( string unit ) {

            // The space-padded "m ", "m^3 ", "kPa " and "kPa  " count as SI, and "Bar #" without a
            // trailing space is the SI bar label. Null or unlisted strings give false.
            if( unit != null ) {
                switch( unit ) {
                    case "kph":
                    case "m":
                    case "m ":
                    case "$/m":
                    case "m^2":
                    case "$/m^2":
                    case "hr/m^2":
                    case "m^3":
                    case "m^3 ":
                    case "$/m^3":
                    case "mm":
                    case "mm/s":
                    case "mm/s^2":
                    case "mm/min":
                    case "mm/min^2":
                    case "mm^-1":
                    case "N/m":
                    case "N":
                    case "N-m/m":
                    case "J":
                    case "kN-m/m":
                    case "Pa":
                    case "kPa":
                    case "MPa":
                    case "kPa ":
                    case "kPa  ":
                    case "mm^2":
                    case "kN/m^3":
                    case "mg":
                    case "kg":
                    case "kg/m^3":
                    case "mm^2_/m":
                    case "kN/mm":
                    case "kN/m":
                    case "kN":
                    case "kJ":
                    case "$/kg":
                    case "Bar #":
                    case "m/s":
                    case "m/s^2":
                    case "^o_C":
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Snaps the bar size held in Bar_No to a listed size and writes it back into the same
        /// object. In US mode it reads and writes v. Otherwise, including before any SetTo call, it
        /// reads and writes w.
        /// </summary>
        public static void RoundBarNumber( REntryFloat Bar_No ) {
            // US to US-US
            if( IsUS ) {
                // Rounded values of 3 or less become 3, 4 through 10 stay as they are, 11 to 13
                // become 11, 14 to 17 become 14, and 18 or more become 18. For example, 12.6
                // rounds to 13 and is stored as 11.
                int d = RMathExtensions.Round( Bar_No.v );
                if( d <= 3 )
                    Bar_No.v = 3;
                else if( d >= 18 )
                    Bar_No.v = 18;
                else if( d >= 14 )
                    Bar_No.v = 14;
                else if( d >= 11 )
                    Bar_No.v = 11;
                else
                    Bar_No.v = d;
            }
            // SI-US to SI
            else {
                // The value snaps down to the largest listed SI size not above the rounded value,
                // with 10 as the floor: 30 becomes 29, 60 becomes 57 and 4 becomes 10.
                int d = RMathExtensions.Round( Bar_No.w );
                if( RMathExtensions.Round( Bar_No.w ) >= 57 )
                    Bar_No.w = 57;
                else if( d >= 43 )
                    Bar_No.w = 43;
                else if( d >= 36 )
                    Bar_No.w = 36;
                else if( d >= 32 )
                    Bar_No.w = 32;
                else if( d >= 29 )
                    Bar_No.w = 29;
                else if( d >= 25 )
                    Bar_No.w = 25;
                else if( d >= 22 )
                    Bar_No.w = 22;
                else if( d >= 19 )
                    Bar_No.w = 19;
                else if( d >= 16 )
                    Bar_No.w = 16;
                else if( d >= 13 )
                    Bar_No.w = 13;
                else
                    Bar_No.w = 10;
            }
        }

        /// <summary>
        /// Rounds the float with RMathExtensions.Round and passes the result to the int overload.
        /// </summary>
        public static int BarUStoSI( float barNumber ) {

            return BarUStoSI( RMathExtensions.Round( barNumber ) );
        }

        /// <summary>
        /// Listed US bar numbers map to fixed SI sizes. Any other number, zero and negatives
        /// included, takes barNumber / 8 × 25.4. For example, 12 gives 38.1, which RMath.Round
        /// turns into 38.
        /// </summary>
        public static int BarUStoSI( int barNumber ) {

            switch( barNumber ) {
                case 3:
                    return 10;
                case 4:
                    return 13;
                case 5:
                    return 16;
                case 6:
                    return 19;
                case 7:
                    return 22;
                case 8:
                    return 25;
                case 9:
                    return 29;
                case 10:
                    return 32;
                case 11:
                    return 36;
                case 14:
                    return 43;
                case 18:
                    return 57;
                default:
                    return RMath.Round( barNumber / 8f * 25.4f );
            }
        }

        /// <summary>
        /// Rounds the float with RMathExtensions.Round and passes the result to the int overload.
        /// </summary>
        public static int BarSItoUS( float barNumber ) {

            return BarSItoUS( RMathExtensions.Round( barNumber ) );
        }

        /// <summary>
        /// Listed sizes invert the int BarUStoSI table. Other sizes use barNumber × 8 / 25.4, where
        /// the integer product is formed before the float division: 40 gives 320 / 25.4 ≈ 12.6,
        /// rounded to 13.
        /// </summary>
        public static int BarSItoUS( int barNumber ) {

            switch( barNumber ) {
                case 10:
                    return 3;
                case 13:
                    return 4;
                case 16:
                    return 5;
                case 19:
                    return 6;
                case 22:
                    return 7;
                case 25:
                    return 8;
                case 29:
                    return 9;
                case 32:
                    return 10;
                case 36:
                    return 11;
                case 43:
                    return 14;
                case 57:
                    return 18;
                default:
                    return RMath.Round( barNumber * 8 / 25.4f );
            }
        }

        /// <summary>
        /// Returns a bar's cross-section area in mm^2, choosing the table by U.IsUS: US bar numbers
        /// in US mode and SI sizes otherwise. The same number can therefore give different areas by
        /// mode; 10 gives about 819.35 in US mode and 71 otherwise.
        /// </summary>
        public static float BarNo2Area( int barNumber ) {

            if( U.IsUS ) {
                switch( barNumber ) {
                    case 3:
                        return 70.9676f;
                    case 4:
                        return 129.032f;
                    case 5:
                        return 199.99959f;
                    case 6:
                        return 283.8704f;
                    case 7:
                        return 387.096f;
                    case 8:
                        return 509.6764f;
                    case 9:
                        return 645.16f;
                    case 10:
                        return 819.35315f;
                    case 11:
                        return 1006.4495f;
                    case 14:
                        return 1451.61f;
                    case 18:
                        return 2580.64f;// not really applicable but eh
                    default:
                        // Unlisted US numbers use a radius of barNumber / 16 in, so the area in
                        // in^2 times 645.16 gives mm^2. For example, 12 gives π × 0.75² ≈ 1.767
                        // in², about 1140 mm². The 16f keeps the division in floating point.
                        return (float)( Math.PI * RMathExtensions.Sqr( barNumber / 16f ) * 645.16 );
                }
            } else {
                switch( barNumber ) {
                    case 10:
                        return 71f;
                    case 13:
                        return 129f;
                    case 16:
                        return 199f;
                    case 19:
                        return 284f;
                    case 22:
                        return 387f;
                    case 25:
                        return 510f;
                    case 29:
                        return 645f;
                    case 32:
                        return 819f;
                    case 36:
                        return 1006f;
                    case 43:
                        return 1452f;
                    case 57:
                        return 2581f;
                }
                // Unlisted SI sizes are taken as a diameter in mm, so 20 gives π × 10² ≈ 314.16.
                // The switch has no default, so every unlisted size reaches this line.
                return (float)( Math.PI * RMathExtensions.Sqr( barNumber / 2f ) );
            }
        }

        /// <summary>
        /// Looks up the diameter for a listed SI bar size and otherwise returns barNumber itself.
        /// It does not check IsUS, so a US number such as 8 comes back as 8.
        /// </summary>
        public static float BarNo2Diameter( int barNumber ) {
            switch( barNumber ) {
                case 10:
                    return 9.6f;
                case 13:
                    return 12.7f;
                case 16:
                    return 15.9f;
                case 19:
                    return 19.1f;
                case 22:
                    return 22.2f;
                case 25:
                    return 25.4f;
                case 29:
                    return 28.7f;
                case 32:
                    return 32.3f;
                case 36:
                    return 35.8f;
                case 43:
                    return 43;
                case 57:
                    return 57.3f;
                default:
                    return barNumber;
            }
        }
    }
}
