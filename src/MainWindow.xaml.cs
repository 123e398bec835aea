/*
 * Reads a year and a day from text boxes and a month from a combo box, and shows that date in four
 * labels: Julian, Roman, Islamic and a count of astrological signs and years. Typed or pasted text
 * is limited to digits, '.' and '-'. CheckDate runs on window load, on a month change and when the
 * year box loses focus. It parses the boxes, caps the day at the month's length and then calls the
 * four formatters. getNotationJulian writes the three m_*_Julian fields, and getNotationRoman
 * reads them straight after calling it, so that call order must hold.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HermetiCalendar {
    public partial class MainWindow : Window {
        /// <summary>
        /// Julian-calendar day, month and year from the last getNotationJulian call: the input
        /// itself for years from 1582 on, and the shifted date before that.
        /// </summary>
        private int m_Day_Julian;
        private int m_Month_Julian;
        private int m_Year_Julian;

        public MainWindow() {
            InitializeComponent();
        }

        #region Validation
        //Allow only numbers and - and .
        private bool IsTextAllowed(string text)
        {
            // The class matches one or more characters other than digits, '.' and '-', so any
            // match means the text holds something else. An empty string never matches and is
            // allowed.
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
           // Setting Handled swallows the typed characters before they reach the box; allowed text
           // passes on.
           e.Handled = (!IsTextAllowed(e.Text));
        }

        //Test if inserted Text is allowed
        private void tbBon_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // A paste that carries no string data is cancelled as well, so only text that has
            // passed IsTextAllowed can enter.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
               String text = (String)e.DataObject.GetData(typeof(String));
               if (!this.IsTextAllowed(text))
               {
                    e.CancelCommand();
               }
            }
            else
            {
                e.CancelCommand();
            }
        }
        #endregion
        #region Date Checkers
        /// <summary>
        /// Every month change recomputes all labels from the current year and day.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            CheckDate();
        }

        // Do all necessary calendar calculations/conversions (kalenderrechnungen/umrechnungen)
        private void CheckDate() {
            // The handlers can run while InitializeComponent is still creating the controls, when
            // some of these fields are null; nothing is computed then.
            if(tbYear == null || tbDay == null || cbMonth == null)
                return;
            
            // An empty box, a lone '-' or a decimal is no whole number. The labels then stay as
            // they are, until the box holds one.
            int uYear, uDay;
            if (!Int32.TryParse(tbYear.Text, out uYear) || !Int32.TryParse(tbDay.Text, out uDay))
                return;
            // Index 0 is January, so SelectedIndex 8 becomes month 9.
            int uMonth = cbMonth.SelectedIndex + 1;
            // check dates (daysInMonth/datenpruefung)
            int ldMonths = 31;  

            if (uMonth == 2)
            {
                ldMonths = 28;
                if (checkAktYearLeap(uYear))
                    ldMonths = 29; 
            }
            else 
            {
                // Below August the even months have 30 days, and from September the odd ones do.
                // Month 4 gives 4 % 2 == 0 with 4 <= 7, so 30; month 9 gives 1 with 9 > 8, so 30;
                // month 8 fits neither branch and keeps 31.
                int myMod = uMonth % 2;
                if ((uMonth <= 7 && myMod == 0) || (uMonth > 8 && myMod != 0))
                    ldMonths = 30;	//switch based on modulo
            }
            // A day past the month's end is cut to the month's last day and written back into the
            // box, so 31 in April shows as 30.
            if (uDay > ldMonths) {
                uDay = ldMonths; tbDay.Text = uDay.ToString();
            }
            // show calculated date notations
            lbHerm.Content = getNotationAstrological(uYear, uMonth, uDay);
            lbJul.Content = getNotationJulian(uYear, uMonth, uDay);
            lbRom.Content = getNotationRoman(uYear, uMonth, uDay);
            lbIslam.Content = getNotationIslamic(uYear, uMonth, uDay);
        }

        // checks if the Year is leap 
        private bool checkAktYearLeap(int Year) {
            // Gregorian leap rule: 2000 is a leap year, 1900 is not, and 2024 is. CheckDate uses
            // it for February's length, and getNotationAstrological uses it for the days carried
            // from February into March.
            return ( (((Year % 4) == 0) && ((Year % 100) != 0)) || ((Year % 400) == 0));
        }
        #endregion

        #region Formatter
        // Format Julian Kalender Dates (formatiert Lesbare Julianische Tagesangabe)
        public string getNotationJulian(int uYear, int uMonth, int uDay) {
            // The month name already ends in a space, so the year follows it directly, as in "5.
            // Mai/Winnemanoth 2000 A.D.".
            string JulDate = uDay.ToString() + ". " + getJulMonthNames(uMonth - 1) + uYear.ToString();
            if(uYear > 0)
                JulDate += " A.D.";
            else
                JulDate += " B.C.";

            // The fields are set here so that dates from 1582 on leave them equal to the input;
            // the branch below overwrites them for earlier years.
            m_Day_Julian = uDay;
            m_Month_Julian = uMonth;
            m_Year_Julian = uYear;
            if (uYear < 1582) {     // proleptic Calculation for Dates before 1582
                // The gap between the Gregorian and the Julian date grows by three days every four
                // centuries. January and February count with the previous year, because that
                // year's century leap day still lies ahead of them.
                int jYear = uYear;
                if (uMonth < 3) 
                    jYear--;
                // For 10 May 1000, jYear 1000 becomes 10, jTmp is 2 and jMod is 2. Then Jul = 6 +
                // 2 - 2 = 6, and the Julian day is 10 - 6 = 4, giving 4 May 1000. For year 50,
                // jYear is 0 and Jul is -2, so the day moves forward instead.
                jYear = jYear / 100;
                int jTmp = jYear / 4;
                int jMod = jYear % 4;
                int Jul = (3 * jTmp) + jMod - 2;
                int julDateDay = uDay - Jul;
                int julDateMonth = uMonth;
                int julDateYear = uYear;
                // A shift that drops the day below 1 borrows from the previous month, stepping
                // back over a year end when needed. For 3 March 1000: 3 - 6 = -3, the previous
                // month is February, and 1000 is a Julian leap year, so adding 29 gives 26
                // February.
                if (julDateDay < 1) {
                    julDateMonth--;
                    if (julDateMonth == 0) {
                        julDateYear--;
                        julDateMonth = 12;
                    }
                    if (julDateMonth == 2) {
                        // The Julian leap rule is every fourth year with no century exception, so
                        // 1000 counts as leap here although checkAktYearLeap rejects it. C# %
                        // keeps the sign, but every multiple of four, negative ones too, gives 0.
                        if (julDateYear % 4 == 0)
                            julDateDay += 29;
                        else
                            julDateDay += 28;
                    }
                    else {
                        int julodd = julDateMonth % 2;
                        // Same 30-day month test as in CheckDate, applied to the month that was
                        // borrowed from.
                        if ((julDateMonth <= 7 && julodd == 0) || (julDateMonth > 8 && julodd != 0))
                            julDateDay += 30;
                        else
                            julDateDay += 31;
                    }
                }
                // A negative shift, as in century 1 and earlier, can pass the month's end. Then the
                // month's length is carried into the next month, so 31 January 100 becomes 2 February.
                while (true) {
                    int julLength = 31;
                    int julodd = julDateMonth % 2;
                    if (julDateMonth == 2)
                        julLength = (julDateYear % 4 == 0) ? 29 : 28;
                    else if ((julDateMonth <= 7 && julodd == 0) || (julDateMonth > 8 && julodd != 0))
                        julLength = 30;
                    if (julDateDay <= julLength)
                        break;
                    julDateDay -= julLength;
                    julDateMonth++;
                    if (julDateMonth == 13) {
                        julDateYear++;
                        julDateMonth = 1;
                    }
                }
                // Global Julian Date (globales Julianisches Datum)
                m_Day_Julian = julDateDay;
                m_Month_Julian = julDateMonth;
                m_Year_Julian = julDateYear;
                // Create Julian Date Notation
                int returnYear = julDateYear;
                // The year is printed without its sign and the era comes from the label, so -44
                // shows as 44 B.C. Year 0 also gets B.C.
                if(julDateYear < 0)
                    returnYear *= -1;   
                JulDate = julDateDay.ToString() + ". " + getJulMonthNames(julDateMonth - 1) + returnYear.ToString();
                if (julDateYear > 0)
                    JulDate += " A.D.";
                else
                    JulDate += " B.C.";
            }
            return JulDate;
        }

        //converts int month to string
        private string getJulMonthNames(int uMonth) {
            string month= "";
            // Index 0 is January. Any index outside 0 to 11 leaves the empty string, and each name
            // ends in a space for the caller's concatenation.
            switch (uMonth) {
                case 0: month = "Januar/Wintarmanoth "; break;
                case 1: month = "Februar/Hornung "; break;
                case 2: month = "März/Lentzinmanoth "; break;
                case 3: month = "April/Ostarmanoth "; break;
                case 4: month = "Mai/Winnemanoth "; break;
                case 5: month = "Juni/Brachmanoth "; break;
                case 6: month = "Juli/Hewimanoth "; break;
                case 7: month = "August/Aranmanoth "; break;
                case 8: month = "September/Witumanoth "; break;
                case 9: month = "Oktober/Windumemanoth "; break;
                case 10: month = "November/Herbistmanoth "; break;
                case 11: month = "Dezember/Heilagmanoth "; break;
            }
            return month;
        }

        //converts int month to string
        private string getRomMonthNames(int uMonth) {
            // The array is rebuilt on every call. An index outside 0 to 11 throws
            // IndexOutOfRangeException, so callers pass month - 1 for months 1 to 12.
            string[] monthRom = new string[12];
            monthRom[0] = "Ianuarius ";
            monthRom[1] = "Februarius ";
            monthRom[2] = "Martius ";
            monthRom[3] = "Aprilis ";
            monthRom[4] = "Maius ";
            monthRom[5] = "Iunius ";
            monthRom[6] = "Iulius ";
            monthRom[7] = "Augustus ";
            monthRom[8] = "September ";
            monthRom[9] = "October ";
            monthRom[10] = "November ";
            monthRom[11] = "December ";
            return monthRom[uMonth];
        }

        //converts int month to string
        private string getAstroMonthNames(int uMonth) {
            // The order starts at Pisces. getNotationAstrological picks entries by index, so
            // reordering this array changes which sign each date range shows.
            string[] astroMon = new string[12];
            astroMon[0] = "Pisces ";
            astroMon[1] = "Aries ";
            astroMon[2] = "Taurus ";
            astroMon[3] = "Gemini ";
            astroMon[4] = "Cancer ";
            astroMon[5] = "Leo ";
            astroMon[6] = "Virgo ";
            astroMon[7] = "Libra ";
            astroMon[8] = "Scorpius ";
            astroMon[9] = "Sagittarius ";
            astroMon[10] = "Capricornus ";
            astroMon[11] = "Aquarius ";
            return astroMon[uMonth];
        }
        #endregion

        #region Notation Converter

        // Format Roman Date (formatiert Lesbare Roemische Tagesangabe)
        public string getNotationRoman(int uYear, int uMonth, int uDay) {
            // This call refreshes the m_*_Julian fields, and the Roman text below is built from
            // those fields rather than from the arguments.
            getNotationJulian(uYear, uMonth, uDay);
            
            string romDate = "";
            string tmpRomDate = "";
            // Odd months, where m_Month_Julian % 2 == 1, raise the limit to 15; even months keep
            // 13. A day at or past the limit, or day 1, gets " kal. ", and the days in between get
            // " id. ". For example, day 14 in month 4 is past 13, so kal.; day 14 in month 3 is
            // below 15, so id.
            int maxDays = 13;
            int myMod = m_Month_Julian % 2;
            if ((m_Month_Julian <= 7 && m_Month_Julian > 8) || (myMod == 1))
                maxDays = 15;		//switch based on modulo
            if (m_Day_Julian >= maxDays) {
                tmpRomDate = " kal. ";
            }
            else if (m_Day_Julian> 1) {
                tmpRomDate = " id. ";
            }
            else {
                tmpRomDate = " kal. ";
            }
            //Create Roman Date Notation
            int uYearRom = m_Year_Julian;
            if (m_Year_Julian < 0)
                uYearRom *= -1;
            romDate = m_Day_Julian.ToString() + "." + tmpRomDate + getRomMonthNames(m_Month_Julian - 1) + " " + uYearRom.ToString();
            if (m_Year_Julian > 0)
                romDate += " A.D.";
            else
                romDate += " B.C.";
            return romDate;
        }

        // converts int Date to Astrological Date string (wandelt Datum in String um)
        public string getNotationAstrological(int uYear, int uMonth, int uDay) {
            // Refreshes the shared Julian fields. The Aries year and the sign below come from the
            // arguments as given.
            getNotationJulian(uYear, uMonth, uDay);
            // Calculates Aries Year for Date (berechnet Aries-Jahr)
            int ariesYear = uYear + 139;
            if ((uMonth < 3) || (uMonth == 3 && uDay <= 12))
                ariesYear--;
            // convert date to Aries Date (wandelt aufs Aries datum um)
            string astroMonth = "";
            int astroDay = 0;
            int leap;
            // Each month splits at a change day. Before that day the date continues the previous
            // sign, counted by adding the previous month's length; from that day a new sign starts
            // at day 1. For example, 5 January gives 5 - 13 + 31 = 23, the 23rd day of
            // Sagittarius, and 20 January gives day 1 of Capricornus.
            switch (uMonth) {
                case 1:
                    if(uDay < 20) {
                        astroMonth = getAstroMonthNames(9); // Sagittarius      
                        astroDay = uDay - 13 + 31;
                    } else {
                        astroMonth = getAstroMonthNames(10); // Capricornus
                        astroDay = uDay - 19;
                    }
                    break;
                case 2:
                    if(uDay < 16) {
                        astroMonth = getAstroMonthNames(10);  // Capricornus
                        astroDay = uDay - 19 + 31;
                    } else {
                        astroMonth = getAstroMonthNames(11); // Aquarius
                        astroDay = uDay - 15;
                    }
                    break;
                case 3:
                    if(uDay < 13) {
                        // Uses February's length under the Gregorian rule: 1 March 2000 gives 1 -
                        // 15 + 29 = 15, the 15th day of Aquarius.
                        leap = 28;
                        if (checkAktYearLeap(uYear))
                            leap++;
                        astroMonth = getAstroMonthNames(11); // Aquarius
                        astroDay = uDay - 15 + leap;
                    } else {
                        astroMonth = getAstroMonthNames(0); // Pisces
                        astroDay = uDay - 12;
                    }
                    break;
                case 4:
                    if(uDay < 19) {
                        astroMonth = getAstroMonthNames(0); // Pisces
                        astroDay = uDay - 12 + 31;
                    } else {
                        astroMonth = getAstroMonthNames(1); // Aries
                        astroDay = uDay - 18;
                    }
                    break;
                case 5:
                    if(uDay < 14) {
                        astroMonth = getAstroMonthNames(1); // Aries
                        astroDay = uDay - 18 + 30;
                    } else {
                        astroMonth = getAstroMonthNames(2); // Taurus
                        astroDay = uDay - 13;
                    }
                    break;
                case 6:
                    if(uDay < 14) {
                        astroMonth = getAstroMonthNames(2); // Taurus
                        astroDay = uDay - 13 + 31;
                    } else {
                        astroMonth = getAstroMonthNames(3); // Gemini
                        astroDay = uDay - 13;
                    }
                    break;
                case 7:
                    if(uDay < 20) {
                        astroMonth = getAstroMonthNames(3); // Gemini
                        astroDay = uDay - 13 + 30;
                    } else {
                        astroMonth = getAstroMonthNames(4); // Cancer
                        astroDay = uDay - 19;
                    }
                    break;
                case 8:
                    if(uDay < 11) {
                        astroMonth = getAstroMonthNames(4);  // Cancer
                        astroDay = uDay - 19 + 31;
                    } else {
                        astroMonth = getAstroMonthNames(5);  // Leo
                        astroDay = uDay - 10;
                    }
                    break;
                case 9:
                    if(uDay < 15) {
                        astroMonth = getAstroMonthNames(5);  // Leo
                        astroDay = uDay - 10 + 31;
                    } else {
                        astroMonth = getAstroMonthNames(6); // Virgo
                        astroDay = uDay - 14;
                    }
                    break;
                case 10:
                    if(uDay < 31) {
                        astroMonth = getAstroMonthNames(6); // Virgo
                        astroDay = uDay - 14 + 30;
                    } else {
                        astroMonth = getAstroMonthNames(7); // Libra
                        astroDay = uDay - 30;
                    }
                    break;
                case 11:
                    if(uDay < 23) {
                        astroMonth = getAstroMonthNames(7); // Libra
                        astroDay = (uDay) + 31 - 30;
                    } else {
                        astroMonth = getAstroMonthNames(8); // Scorpius
                        astroDay = uDay - 22;
                    }
                    break;
                case 12:
                    if(uDay < 14) {
                        astroMonth = getAstroMonthNames(8); // Scorpius
                        astroDay = (uDay) + 30 - 22;
                    } else {
                        astroMonth = getAstroMonthNames(9); // Sagittarius
                        astroDay = uDay - 13;
                    }
                    break;
            }
            // A month outside 1 to 12 matches no case and yields day 0 with an empty sign.
            return astroDay + ". Tag im Zeichen " + astroMonth + " im " + ariesYear + ". Jahr des Aries";
        }

        // Format Islamic Date (formatiert Lesbare Muslimische Tagesangabe)
        public string getNotationIslamic(int uYear, int uMonth, int uDay) {
            // Convert Gregorian Date to Julian Days
            int julday = 0;
            // From 15 October 1582 on, the date is read as Gregorian. For 1 January 2000: (1 - 14)
            // / 12 is -1, 1461 * 6799 / 4 = 2483334, 367 * 11 / 12 = 336, and 3 * (6899 / 100) / 4
            // = 51. So the day number is 2483334 + 336 - 51 + 1 - 32075 = 2451545.
            if (uYear > 1582 || (uYear == 1582 && uMonth > 10) || (uYear == 1582 && uMonth == 10 && uDay > 14)) {
                julday = (intPart((1461 * (uYear + 4800 + intPart((uMonth - 14) / 12))) / 4) + intPart((367 * (uMonth - 2 - 12 * intPart((uMonth - 14) / 12))) / 12) - intPart((3 * intPart((uYear + 4900 + intPart((uMonth - 14) / 12)) / 100)) / 4) + uDay - 32075);
            } else {
                // Up to 14 October 1582 the date is read by the Julian calendar. 4 October 1582
                // gives 580594 - 11520 + 305 + 4 + 1729777 = 2299160, and the Gregorian 15 October
                // gives 2299161 through the branch above, so the two branches join without a gap.
                julday = 367 * uYear - intPart((7 * (uYear + 5001 + intPart((uMonth - 9) / 7))) / 4) + intPart((275 * uMonth) / 9) + uDay + 1729777;
            }
            
            // Convert from Julian Days to Islamic Days
            int islDat = julday - 1948440 + 10632;
            // n counts whole 10631-day blocks, rounding down for dates before the Hijra as well.
            // Each block adds 30 to the year at the end.
            int n = (int)Math.Floor((islDat - 1) / 10631.0);
            islDat = islDat - 10631 * n + 354;
            // Continuing 1 January 2000: islDat 513737 gives n = 48, and islDat becomes 3803. Then
            // j = 1 * 10 + 0 = 10, islDat = 3803 - 1 * 3543 - 0 + 29 = 289, the month is 24 * 289
            // / 709 = 9, the day is 289 - 265 = 24, and the year is 30 * 48 + 10 - 30 = 1420. The
            // result is "24. Tag im Ramadan 1420".
            int j = (intPart((10985 - islDat) / 5316)) * (intPart((50 * islDat) / 17719)) + (intPart(islDat / 5670)) * (intPart((43 * islDat) / 15238));
            islDat = islDat -(intPart((30 - j) / 15)) * (intPart((17719 * j) / 50)) - (intPart(j / 16)) * (intPart((15238 * j) / 43)) +29;
            uMonth = intPart((24 * islDat) / 709);
            uDay = islDat - (intPart((709 * uMonth) / 24));
            uYear = 30 * n + j - 30;	
            // getIslamMonthNames counts from 0, so month 9 picks index 8.
            return uDay + ". Tag im "+  getIslamMonthNames(uMonth - 1) + uYear;
        }

        //converts int month to string
        private string getIslamMonthNames(int uMonth) {
            string[] islamMonths = new string[12];
            islamMonths[0] = "Muharram ";
            islamMonths[1] = "Safar ";
            islamMonths[2] = "Rabi' al-awwal ";
            islamMonths[3] = "Rabi' ath-thani ";
            islamMonths[4] = "Dschumada l-ula ";
            islamMonths[5] = "Dschumada th-thaniya ";
            islamMonths[6] = "Radschab ";
            islamMonths[7] = "Scha'ban ";
            islamMonths[8] = "Ramadan ";
            islamMonths[9] = "Schawwal ";
            islamMonths[10] = "Dhu l-qa'da ";
            islamMonths[11] = "Dhu l-Hiddscha ";
            return islamMonths[uMonth];
        }


        #endregion

        #region MathHelper
        // Rundet float auf Int ab
        private int intPart(float floatNum) {
            // Truncates toward zero: -2.5 becomes -2 and 2.5 becomes 2. getNotationIslamic passes
            // int quotients, which C# int division has already truncated, so they come back as the
            // same whole number.
            if (floatNum < -0.0000001) {
                return (int)Math.Ceiling(floatNum- 0.0000001);
            } else {                   
                return (int)Math.Floor(floatNum+ 0.0000001);
            }                                              
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Fills the labels once the window has loaded, from whatever the boxes and the combo
            // box hold then.
            CheckDate();
        }

        private void tbYear_LostFocus(object sender, RoutedEventArgs e) {
            // The year is re-read when its box loses focus, not on every keystroke.
            CheckDate();
        }
    }
}
