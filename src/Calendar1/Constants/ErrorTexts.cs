/*
 * Holds fixed German user messages as static read-only properties whose getters return literals
 * and keep no state. One message is for a group with no entries. Two are for imports whose target
 * group has the wrong kind, a birthday group or an appointment group, and hint that naming a new
 * target group creates one of the right kind. One reports an incomplete export.
 */
using System;

namespace Calendar1.Constants
{
    class ErrorTexts
    {
        public static String GroupIsEmptyET {get { return "Die Gruppe enthält keine Einträge."; }}
        public static String AimMustBeBirthdayGroupET
        {
            get
            {
                return @"Beim Import von Geburtstagen aus Outlook muss die Zielgruppe eine Geburtstagsgruppe sein." +
                    "\nTipp: Im Dialog bei \"Ziel-Gruppe\" eienen neuen Gruppennamen angeben. So wird beim Import automatisch eine" +
                    "\nGeburtstagsgruppe angelegt.";
            }
        }
        public static String AimMustBeTerminGroupET
        {
            get
            {
                return @"Beim Import von Terminen aus Outlook muss die Zielgruppe eine Termingruppe sein." +
                    "\nTipp: Im Dialog bei \"Ziel-Gruppe\" eienen neuen Gruppennamen angeben. So wird beim Import automatisch eine" +
                    "\nTermingruppe angelegt.";
            }
        }
        public static String NotAllEntriesExportedET {get { return "Es konnten nicht alle Einträge exportiert werden."; }}
    }
}
