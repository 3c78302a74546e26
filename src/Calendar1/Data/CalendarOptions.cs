#region using directives

using System;

#endregion // using directives

namespace Calendar1.Data
{
    /// <summary>
    /// Class conatining information of calendar options
    /// </summary>
    // #############################################
    public class CalendarOptions
    {
        // ------- property region --------------
 
            public bool AtComputerStart_DoStartCalendar { get; set; }
            /// <summary>
            /// Time range flags: SetTimeRange keeps exactly one of the three true.
            /// </summary>
            public bool AtComputerStart_DoRemind { get; set; }
            public bool AtProgramStart_DoRemind { get; set; }
            public bool Reminding_OnlyOnceADay { get; set; }
            public bool Reminding_ShowEmptyMsgToo { get; set; }
            public bool TimeRange_Flexible { get;  set; }
            public bool TimeRange_SemiFix { get;  set;}
            public bool TimeRange_Fix { get;  set;}

        // ------- attribute region ---------------

            private const string XMLFileName = "K1_Options";
            /// <summary>
            /// This marker only affects binary serialization. The XML serializer still writes this
            /// public field.
            /// </summary>
            [NonSerialized]
            public string ErrorText;

        // ------- construction region ------------

            /// <summary>
            /// constructor
            /// </summary>
            public CalendarOptions()
            {
                // These are the defaults used when no options file can be read. In that case
                // LoadFromXML writes them out straight away.
                this.AtComputerStart_DoStartCalendar = false;
                this.AtComputerStart_DoRemind = true;
                this.AtProgramStart_DoRemind = false;
                this.Reminding_OnlyOnceADay = false;
                this.Reminding_ShowEmptyMsgToo = true;
                this.TimeRange_Flexible = true;
                this.TimeRange_SemiFix = false;
                this.TimeRange_Fix = false;

            }

        // ------- public method region -----------

            /// <summary>
            /// Set the parameter concerning the view of the time range
            /// </summary>
            /// <param name="pCntMonthsInPast"></param>
            public void SetTimeRange(int pCntMonthsInPast)
            {
                // Clear all three flags first so that only one mode ends up set. Zero or more
                // months in the past means flexible, -1 means semi-fix, and anything lower means
                // fix.
                this.TimeRange_Flexible = this.TimeRange_SemiFix = this.TimeRange_Fix = false;
                if (pCntMonthsInPast >=0) this.TimeRange_Flexible = true;
                else if (pCntMonthsInPast == -1) this.TimeRange_SemiFix = true;
                else this.TimeRange_Fix = true;
            }

            /// <summary>
            /// Save calendar options to XML file
            /// </summary>
            public bool SaveToXML()
            {


                // On failure the util's error text is appended to ErrorText, so callers should
                // check the return value.
                bool Ok = PrivoVan.Util.WriteToXML<CalendarOptions>(this, Global.CalendarOptionsFilePath);
                if (Ok) this.ErrorText = string.Empty;
                else this.ErrorText = "Kann Kalendereinstellungen nicht auf <" + Global.CalendarOptionsFilePath + "> speichern !" + "\n-------------------\n" + PrivoVan.Util.ErrorText;
                return Ok;
            }

            /// <summary>
            /// read calendar options from XML file
            /// </summary>
            /// <returns></returns>
            public static CalendarOptions LoadFromXML()
            {
                CalendarOptions CO;
                // A null result covers both a missing file and an unreadable one.
                CO = PrivoVan.Util.ReadFromXML<CalendarOptions>(Global.CalendarOptionsFilePath);
                if (CO == null)
                {
                    // file entry not yet available => create it with value of zero
                    CO = new CalendarOptions();
                    // Creates the file using the default values. If this save fails it is ignored,
                    // and the defaults are still returned.
                    CO.SaveToXML();
                }
                // ErrorText is cleared on every load, which also discards any error left by the
                // save just above.
                CO.ErrorText = null;
                return CO;

            }

        // ------- private method region ------------


    }
    // #############################################
}
