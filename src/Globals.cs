/*
 * Holds application-wide state as static fields that any code reads and writes directly. These
 * cover loaded settings, language lists, display defaults, remembered folders, label and message
 * lookups, and file paths. The paths are built once, when the type is first used, from the current
 * user's documents folder and the shared documents folder, plus the manufacturer and title
 * resource strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace SafetyAudit
{
    /// <summary>
    /// This class holds global variables used by all functions
    /// </summary>
    class Globals
    {
        public static SafetyAuditTypes.SettingsType Settings;

        public static Collection<SafetyAuditTypes.LanguageType> AllLangs = new Collection<SafetyAuditTypes.LanguageType>();
        public static Collection<SafetyAuditTypes.LanguageType> AllFileLangs = new Collection<SafetyAuditTypes.LanguageType>();
        public static bool IsSpecialUser = false;
        public static string CurrentLanguage = "ENG";  //default
        public static float CurrentFontSize = 9;  //default
        public static string LastOpenDir = "";
        public static string LastLinkFileDir = "";
        public static string LastReportDir = "";
        public static string LastExportDir = "";
        public static int LogRecordsDisplayed = 200;
        public static Color ABackColor = Color.LightGray;
        /// <summary>
        /// Parsed with the invariant culture so the value does not depend on the machine's regional
        /// settings.
        /// </summary>
        public static DateTime MinDate = DateTime.ParseExact("19010101", "yyyyMMdd", CultureInfo.InvariantCulture);

        /// <summary>
        /// These use the default string comparer, so keys are matched case-sensitively.
        /// </summary>
        public static Dictionary<string, string> ApplicationLabels = new Dictionary<string, string>();
        public static Dictionary<string, string> ApplicationMessages = new Dictionary<string, string>();
        public static MemoryStream BackgroundLogoImageStream;

        /// <summary>
        /// Same file name as ActivationFile, but placed directly in the shared documents folder
        /// rather than under its Files subfolder.
        /// </summary>
        public static string OldActivationFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "MFGSAAct.tbo");
        /// <summary>
        /// Built under the current user's documents folder, so each user gets their own directory.
        /// PublicAppDocumentsDir below sits in the documents folder shared by all users.
        /// </summary>
        public static string AppDocumentsDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            Properties.Resources.ApplicationManufacturer,
            Properties.Resources.ApplicationTitle);
        public static string PublicAppDocumentsDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
            Properties.Resources.ApplicationManufacturer,
            Properties.Resources.ApplicationTitle);
        /// <summary>
        /// Static initializers run in textual order, so PublicAppDocumentsDir must stay declared
        /// above these paths. If it were moved below, it would still be null here and Path.Combine
        /// would throw.
        /// </summary>
        public static string ActivationFile = System.IO.Path.Combine(PublicAppDocumentsDir, "Files", "MFGSAAct.tbo");
        public static string DeactivationFile = System.IO.Path.Combine(PublicAppDocumentsDir, "Files", "MFGSAD.tbo");

        /// <summary>
        /// Stored in the per-user documents folder, unlike PersistentParametersFile, which lives in
        /// the shared folder.
        /// </summary>
        public static string ParametersFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MFGSAParams.tbo");
        // this is for parameters which should apply (to all users) at the next start
        public static string PersistentParametersFile = Path.Combine(PublicAppDocumentsDir, "Files", "MFGSAPersParams.tbo");
        public static bool FieldsMultiple = false;
        public static bool Version099OrLater = true;

        public static SafetyAuditTypes.ProductCustomizationType productCustomization = SafetyAuditTypes.ProductCustomizationType.None;
    }
}
