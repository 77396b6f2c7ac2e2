/*
 * Declares the record shapes the rest of the program passes around, all nested inside one outer
 * class alongside a single static image path. Each nested class is a set of public fields plus a
 * constructor that copies its arguments into them without validation or conversion, so whatever
 * the caller passes, null strings included, is stored as given. AuditType and AuditFieldType each
 * have two constructors, and the shorter one leaves the extra fields at their language defaults.
 * Records refer to one another only through plain integer fields such as AuditId, SectionId,
 * SubsectionId and FieldId, and nothing here resolves or enforces those links.
 */
namespace SafetyAudit
{
    using System;

    /// <summary>
    /// Serves only as a container: it has no instance members, just the static path and the nested
    /// types, so outside code names everything through it, for example SafetyAuditTypes.AuditType.
    /// </summary>
    public class SafetyAuditTypes
    {
        /// <summary>
        /// Built once, when the class's static fields are initialised, by joining the current
        /// user's Pictures folder with a fixed bitmap file name. Because it is a mutable public
        /// static, any code can reassign it, and every later reader sees the new value.
        /// </summary>
        public static string imageFileName =
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "CompanyLogo.bmp");
                        
	    /// <summary>
	    /// Each member is given an explicit number, so values stored or compared as integers (0
	    /// through 3) keep their meaning even if the members are reordered. Casting any other int
	    /// to this enum still succeeds but gives an unnamed value.
	    /// </summary>
	    public enum StructureLevelType
	    {
		    Contract = 0,
		    Project = 1,
		    Site = 2,
		    Audit = 3
	    }

	    /// <summary>
	    /// Holds one set of settings values as public fields. Every field can be changed after
	    /// construction.
	    /// </summary>
	    public class SettingsType
	    {
            public string LangCode;
            public string LegislationLang;
            public string OwnerTitle;
            public string ContractName;
            public string AdminPasswd;
            public string Passwd;
            public bool Recommendations;
            public int LastModified;
            /// <summary>
            /// The constructor stores the caller's Image reference, so this object and the caller
            /// share the same image instance rather than separate copies.
            /// </summary>
            public System.Drawing.Image Logo;
            /// <summary>
            /// No constructor parameter sets this field, so it stays null until some other code
            /// assigns a stream.
            /// </summary>
            public System.IO.MemoryStream ImageStream;

            /// <summary>
            /// Copies each argument into its field in turn. ImageStream is not among the parameters
            /// and is left unassigned.
            /// </summary>
            public SettingsType(string lang, string legislationLang, string ownerTitle, string contractName,
                string adminPasswd, string passwd, bool recommendations, System.Drawing.Image logo, int lastModified)
            {
                LangCode = lang;
                LegislationLang = legislationLang;
                OwnerTitle = ownerTitle;
                ContractName = contractName;
                AdminPasswd = adminPasswd;                
                Passwd = passwd;
                Recommendations = recommendations;
                Logo = logo;
                LastModified = lastModified;
            }
	    }

        /// <summary>
        /// Describes one node, whose Level says which of the four StructureLevelType tiers it
        /// belongs to. ParentId is a plain int holding another record's id, and no code here checks
        /// that such a record exists.
        /// </summary>
        public class StructureNodeType
        {
            public int Id;
            public string LangCode;
            public string Name;
            public string Country;
            public string Address;
            public string Contractor;
            public string Subcontractors;
            public int ParentId;
            public StructureLevelType Level;
            public int LastModified;

            /// <summary>
            /// Assigns all ten fields directly, so a mismatch between Level and ParentId, or a null
            /// Name, is stored unchanged.
            /// </summary>
            public StructureNodeType(int id, string lang, string name, string country, string address,
                string contractor, string subcontractors, int parentId, StructureLevelType level, int lastModified)
            {
                Id = id;
                LangCode = lang;
                Name = name;
                Country = country;
                Address = address;
                Contractor = contractor;
                Subcontractors = subcontractors;
                ParentId = parentId;
                Level = level;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Stores one label text keyed by LangCode, LabelCode and LabelCateg. It also keeps
        /// OrigLabelDescription next to the current LabelDescription so the two can be compared or
        /// restored.
        /// </summary>
        public class LabelType
        {
            public int Id;
            public string LangCode;
            public string LabelCode;
            public string LabelCateg;
            public string LabelDescription;
            public int LastModified;
            /// <summary>
            /// Set from its own constructor argument, independently of LabelDescription. The two
            /// only match when the caller passes the same string twice.
            /// </summary>
            public string OrigLabelDescription;

            public LabelType(int id, string langCode, string labelCode, string labelCateg,
                string labelDescr, int lastModified, string origLabelDescription)
            {
                Id = id;
                LangCode = langCode;
                LabelCode = labelCode;
                LabelCateg = labelCateg;
                LabelDescription = labelDescr;
                LastModified = lastModified;
                OrigLabelDescription = origLabelDescription;
            }
        }

        /// <summary>
        /// Represents one progress entry in a given language. ColorId refers to a colour by number,
        /// Factor is a plain weight, and DisplayOrder is an integer sort key. None of these is
        /// range-checked.
        /// </summary>
        public class C1ProgressType
        {
            public int TypeId;
            public string LangCode;
            public string Name;
            public int ColorId;
            public int Factor;
            public int DisplayOrder;
            public int LastModified;

            public C1ProgressType(int typeId, string langCode, string name, int colorId,
                int factor, int displayOrder, int lastModified)
            {
                TypeId = typeId;
                LangCode = langCode;
                Name = name;
                ColorId = colorId;
                Factor = factor;
                DisplayOrder = displayOrder;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Describes one language: Code is its key, Name and DisplayLang are text to show, and
        /// FlagFile is a file name stored as text, so nothing here checks that the file exists.
        /// </summary>
        public class LanguageType
        {
            public string Code;
            public string DisplayLang;
            public string Name;
            public int DisplayOrder;
            public string FlagFile;
            public int LastModified;

            public LanguageType(string code, string displayLang, string name,
                int displayOrder, string flagFile, int lastModified)
            {
                Code = code;
                DisplayLang = displayLang;
                Name = name;
                DisplayOrder = displayOrder;
                FlagFile = flagFile;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Describes one role a participant can hold, with a flag for whether that role is an
        /// auditor.
        /// </summary>
        public class AuditFunctionType
        {
            public int FunctionId;
            public string LangCode;
            public string Name;
            public bool Auditor;
            /// <summary>
            /// Declared as Int16, so it holds only -32768 to 32767, and callers working with an int
            /// must cast explicitly, which can truncate larger numbers.
            /// </summary>
            public Int16 ApprovalHierarchy;
            public int LastModified;

            public AuditFunctionType(int functionId, string langCode, string name,
                bool auditor, Int16 approvalHierarchy, int lastModified)
            {
                FunctionId = functionId;
                LangCode = langCode;
                Name = name;
                Auditor = auditor;
                ApprovalHierarchy = approvalHierarchy;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Numbered explicitly 0 and 1, so integer values kept outside the enum keep mapping to the
        /// same member even if the declarations are reordered.
        /// </summary>
        public enum LegislationUsedType
        {
            National = 0,
            European = 1
        }

        /// <summary>
        /// Carries both a row Id and a separate DeadlineId. RatingType.DeadlineId and
        /// AuditFieldType.C1DeadlineId hold the same kind of number.
        /// </summary>
        public class DeadlineType
        {
            public int Id;
            public int DeadlineId;
            public string LangCode;
            public string Name;
            public int DisplayOrder;
            public int LastModified;

            /// <summary>
            /// Id is not a parameter, so a newly built DeadlineType has Id 0 until it is set
            /// afterwards.
            /// </summary>
            public DeadlineType(int deadlineId, string langCode, string name, int displayOrder, int lastModified)
            {
                DeadlineId = deadlineId;
                LangCode = langCode;
                Name = name;
                DisplayOrder = displayOrder;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Describes one rating level. The CAR flag, ColorId, C1Factor and DeadlineId are stored
        /// exactly as given, and DeadlineId is not checked against any DeadlineType record.
        /// </summary>
        public class RatingType
        {
            public int RatingId;
            public string LangCode;
            public string Name;
            public string Description;
            public int DeadlineId;
            public bool CAR;
            public int ColorId;
            public int C1Factor;
            public int DisplayOrder;
            public int LastModified;
           
            public RatingType(int ratingId, string langCode, string name, string description,
                int deadlineId, bool car, int colorId, int c1Factor, int displayOrder, int lastModified)
            {
                RatingId = ratingId;
                LangCode = langCode;
                Name = name;
                Description = description;
                DeadlineId = deadlineId;
                CAR = car;
                ColorId = colorId;
                C1Factor = c1Factor;
                DisplayOrder = displayOrder;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Versioned section header: each section can appear once per language and version, with
        /// VersionDate kept next to the integer Version. Nothing ties the two together.
        /// </summary>
        public class SectionType
        {
            public int SectionId;
            public string LangCode;
            public int Version;
            public DateTime VersionDate;
            public string Name;
            public int LastModified;

            /// <summary>
            /// lastModified is optional and defaults to 0, so callers that do not track
            /// modification can leave it out.
            /// </summary>
            public SectionType(int sectionId, string langCode, int version,
                DateTime versionDate, string name, int lastModified = 0)
            {
                SectionId = sectionId;
                LangCode = langCode;
                Version = version;
                VersionDate = versionDate;
                Name = name;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Pairs SectionId with SubsectionId, so a subsection is identified by both numbers
        /// together rather than by SubsectionId alone.
        /// </summary>
        public class SubsectionType
        {
            public int SectionId;
            public int SubsectionId;
            public string LangCode;
            public int Version;
            public DateTime VersionDate;
            public string Name;
            public int LastModified;

            public SubsectionType(int sectionId, int subsectionId, string langCode,
                int version, DateTime versionDate, string name, int lastModified = 0)
            {
                SectionId = sectionId;
                SubsectionId = subsectionId;
                LangCode = langCode;
                Version = version;
                VersionDate = versionDate;
                Name = name;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// One field within a subsection, addressed by the triple SectionId, SubsectionId and
        /// FieldId, plus version data. It carries national and EU legislation text side by side
        /// with the C1 legislation link and an enabled flag.
        /// </summary>
        public class SSFieldType
        {
            public int SectionId;
            public int SubsectionId;
            public int FieldId;
            public string LangCode;
            public int Version;
            public DateTime VersionDate;
            public string Description;
            public string Legislation;
            public string Citation;
            public string EULegislation;
            public int LastModified;
            public int C1LegislationId;
            public int C1SystemId;
            public bool FieldEnabled;
            public string C1LegislationText;
            public string C1LegislationName;

            /// <summary>
            /// c1LegislationName is the only optional parameter. When it is left out, the field
            /// receives an empty string rather than null, while every other string is stored
            /// exactly as passed.
            /// </summary>
            public SSFieldType(int sectionId, int subsectionId, int fieldId, string langCode,
                 int version, DateTime versionDate, string description, string legislation, string citation,
                string euLegislation, int lastModified, int c1LegislationId, int c1SystemId, bool fieldEnabled,
                string c1LegislationText, string c1LegislationName = "")
            {
                SectionId = sectionId;
                SubsectionId = subsectionId;
                FieldId = fieldId;
                LangCode = langCode;
                Version = version;
                VersionDate = versionDate;
                Description = description;
                Legislation = legislation;
                Citation = citation;
                EULegislation = euLegislation;
                LastModified = lastModified;
                C1LegislationId = c1LegislationId;
                C1SystemId = c1SystemId;
                FieldEnabled = fieldEnabled;
                C1LegislationText = c1LegislationText;
                C1LegislationName = c1LegislationName;
            }
        }

        /// <summary>
        /// Holds one audit attached to a structure node through NodeId. StartDate and EndDate are
        /// stored without any check that the end comes after the start.
        /// </summary>
        public class AuditType
        {
            public int Id;
            public int NodeId;
            public string LangCode;
            public int AuditNum;
            public DateTime StartDate;
            public DateTime EndDate;
            public LegislationUsedType LegislationUsed;
            public string Auditee;
            public string WeatherConditions;
            public string Other;
            public DateTime C1ReportDate;
            public string C1Auditees;
            public int LastModified;

            /// <summary>
            /// Shorter overload: C1ReportDate stays at default(DateTime), which is
            /// DateTime.MinValue, and C1Auditees stays null. Code reading those fields should allow
            /// for both.
            /// </summary>
            public AuditType(int id, int nodeId, string langCode, int auditNum, DateTime startDate,
                DateTime endDate, LegislationUsedType legislationUsed, string auditee,
                string weatherConditions, string other, int lastModified)
            {
                Id = id;
                NodeId = nodeId;
                LangCode = langCode;
                AuditNum = auditNum;
                StartDate = startDate;
                EndDate = endDate;
                LegislationUsed = legislationUsed;
                Auditee = auditee;
                WeatherConditions = weatherConditions;
                Other = other;
                LastModified = lastModified;
            }

            /// <summary>
            /// Full overload: the same as the shorter one, but it also sets C1ReportDate and
            /// C1Auditees, which come just before lastModified in the parameter list.
            /// </summary>
            public AuditType(int id, int nodeId, string langCode, int auditNum, DateTime startDate,
                DateTime endDate, LegislationUsedType legislationUsed, string auditee,
                string weatherConditions, string other, DateTime c1ReportDate,
                string c1Auditees, int lastModified)
            {
                Id = id;
                NodeId = nodeId;
                LangCode = langCode;
                AuditNum = auditNum;
                StartDate = startDate;
                EndDate = endDate;
                LegislationUsed = legislationUsed;
                Auditee = auditee;
                WeatherConditions = weatherConditions;
                Other = other;
                C1ReportDate = c1ReportDate;
                C1Auditees = c1Auditees;
                LastModified = lastModified;
            }

        }

        /// <summary>
        /// One person's participation in an audit over the FromDate to ToDate range. FunctionId
        /// holds a function number as a plain int, and the date order is not checked.
        /// </summary>
        public class AuditParticipantType
        {
            public int Id;
            public int AuditId;
            public string LangCode;
            public DateTime FromDate;
		    public DateTime ToDate;
            public int FunctionId;
            public string FirstName;
            public string LastName;
            public string ParticipantTitle;
            public string Company;
            public int LastModified;

            public AuditParticipantType(int id, int auditId, string langCode,
                DateTime fromDate, DateTime toDate, int functionId, string firstName,
                string lastName, string participantTitle, string company, int lastModified)
            {
                Id = id;
                AuditId = auditId;
                LangCode = langCode;
                FromDate = fromDate;
                ToDate = toDate;
                FunctionId = functionId;
                FirstName = firstName;
                LastName = lastName;
                ParticipantTitle = participantTitle;
                Company = company;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Links an audit to a section by ids and also stores a copy of the section name, so the
        /// name can be read without looking up the SectionType.
        /// </summary>
        public class AuditSectionType
        {
            public int Id;
            public int AuditId;
            public int SectionId;
            public string SectionName;
            public int LastModified;

            public AuditSectionType(int id, int auditId, int sectionId, string sectionName, int lastModified)
            {
                Id = id;
                AuditId = auditId;
                SectionId = sectionId;
                SectionName = sectionName;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Like AuditSectionType, but one level down: SectionId and SubsectionId together identify
        /// the subsection, and SubsectionName is a stored copy.
        /// </summary>
        public class AuditSubsectionType
        {
            public int Id;
            public int AuditId;
            public int SectionId;
            public int SubsectionId;
            public string SubsectionName;
            public int LastModified;

            public AuditSubsectionType(int id, int auditId, int sectionId,
                int subsectionId, string subsectionName, int lastModified)
            {
                Id = id;
                AuditId = auditId;
                SectionId = sectionId;
                SubsectionId = subsectionId;
                SubsectionName = subsectionName;
                LastModified = lastModified;
            }
        }

        /// <summary>
        /// Members have implicit values 0 to 5 in declaration order, with Successful as 0.
        /// Inserting or reordering members shifts the numbers of those after the change, which
        /// matters wherever the values are stored or compared as ints.
        /// </summary>
        public enum RecordUpdateStateType
        {
            Successful,
            Unsuccessful,
            UpdatedByOtherUser,
            RecordAlreadyExists,
            CannotDelete,
            NotApplicable
        }

        /// <summary>
        /// The largest record: one audited field's result, holding its ids, rating, CAR number and
        /// texts, plus a block of C1 fields for compliance, progress, responsibility, deadline and
        /// completion date. Names such as FieldName and RatingName are stored copies next to their
        /// ids.
        /// </summary>
        public class AuditFieldType
        {
            public int Id;
            public int AuditId;
            public int SectionId;
            public int SubsectionId;
            public int FieldId;
            public int Version;
            public string FieldName;
            public int RatingId;
            public string RatingName;
            public int CARNo;
            public string LangCode;
            public Boolean C1Compliance;
            public string Findings;
            public int C1ProgressId;
            public string C1ProgressName;
            public string C1Responsible;
            public int C1DeadlineId;
            public string C1DeadlineName;
            public DateTime C1CompletionDate;
            public string Recommendation;
            public string Comments;
            public string References;
            public int LastModified;
            public int C1LegislationId;
            public string C1LegislationName;

            /// <summary>
            /// Shorter overload: the C1 block stays at defaults, meaning C1Compliance false,
            /// C1ProgressId and C1DeadlineId 0, the C1 name and responsible strings null, and
            /// C1CompletionDate DateTime.MinValue. C1LegislationId and C1LegislationName are still
            /// set.
            /// </summary>
            public AuditFieldType(int id, int auditId, int sectionId, int subsectionId,
                int fieldId, int version, string fieldName, int ratingId, string ratingName, int carNo,
                string langCode, string findings, string recommendation, string comments, string references,
                int lastModified, int c1LegislationId, string c1LegislationName)
            {
                Id = id;
                AuditId = auditId;
                SectionId = sectionId;
                SubsectionId = subsectionId;
                FieldId = fieldId;
                Version = version;
                FieldName = fieldName;
                RatingId = ratingId;
                RatingName = ratingName;
                CARNo = carNo;
                LangCode = langCode;
                Findings = findings;
                Recommendation = recommendation;
                Comments = comments;
                References = references;
                LastModified = lastModified;
                C1LegislationId = c1LegislationId;
                C1LegislationName = c1LegislationName;
            }

            /// <summary>
            /// Full overload: its parameter order differs from the shorter one, with c1Compliance
            /// coming right after langCode and the progress, responsible and deadline values
            /// sitting between findings and recommendation. Callers switching overloads by position
            /// must reorder their arguments.
            /// </summary>
            public AuditFieldType(int id, int auditId, int sectionId, int subsectionId,
                int fieldId, int version, string fieldName, int ratingId, string ratingName, int carNo,
                string langCode, Boolean c1Compliance, string findings, int c1ProgressId, string c1ProgressName,
                string c1Responsible, int c1DeadlineId, string c1DeadlineName, DateTime c1CompletionDate,
                string recommendation, string comments, string references, int lastModified, 
                int c1LegislationId, string c1LegislationName)
            {
                Id = id;
                AuditId = auditId;
                SectionId = sectionId;
                SubsectionId = subsectionId;
                FieldId = fieldId;
                Version = version;
                FieldName = fieldName;
                C1Compliance = c1Compliance;
                C1ProgressId = c1ProgressId;
                C1ProgressName = c1ProgressName;
                RatingId = ratingId;
                RatingName = ratingName;
                CARNo = carNo;
                LangCode = langCode;
                Findings = findings;
                C1Responsible = c1Responsible;
                C1DeadlineId = c1DeadlineId;
                C1DeadlineName = c1DeadlineName;
                C1CompletionDate = c1CompletionDate;
                Recommendation = recommendation;
                Comments = comments;
                References = references;
                LastModified = lastModified;
                C1LegislationId = c1LegislationId;
                C1LegislationName = c1LegislationName;
            }
        }

        /// <summary>
        /// One attached file for an audited field. It holds both the triple SectionId, SubsectionId
        /// and FieldId and a separate AuditFieldId, and nothing here keeps the two consistent.
        /// </summary>
        public class AuditFieldAttachmentType
        {
            public int Id;
            public int AuditId;
            public int SectionId;
            public int SubsectionId;
            public int FieldId;
            public string LangCode;
            public string AttachedFileName;
            public byte[] AttachedFile;
            public int AuditFieldId;

            public AuditFieldAttachmentType(int id, int auditId, int sectionId, int subsectionId,
                int fieldId, string langCode, string attachedFileName, byte[] attachedFile, int auditFieldId)
            {
                Id = id;
                AuditId = auditId;
                SectionId = sectionId;
                SubsectionId = subsectionId;
                FieldId = fieldId;
                LangCode = langCode;
                AttachedFileName = attachedFileName;
                // Only the array reference is stored, so changes the caller later makes to the
                // byte array show up through this object as well.
                AttachedFile = attachedFile;
                AuditFieldId = auditFieldId;
            }
        }

        /// <summary>
        /// A single timestamped text entry.
        /// </summary>
        public class AuditTrailType
        {
            public DateTime ActionDateTime;
            public string Description;

            public AuditTrailType(DateTime actionDateTime, string description)
            {
                ActionDateTime = actionDateTime;
                Description = description;
            }
        }

        /// <summary>
        /// Pairs a file name with its raw bytes, keeping the array reference the caller passed.
        /// </summary>
        public class AttachedFileType
        {
            public string FileName;
            public byte[] FileObject;

            public AttachedFileType(string fileName, byte[] fileObject)
            {
                FileName = fileName;
                FileObject = fileObject;
            }
        }

        /// <summary>
        /// One legislation item, with separate Id and LegislationId fields, version data, an
        /// enabled flag and an optional attached file.
        /// </summary>
        public class C1LegislationType
        {
            public int Id;
            public int LegislationId;
            public string LangCode;
            public int Version;
            public DateTime VersionDate;
            public string Name;
            public int LastModified;
            public int SystemId;
            public bool LegEnabled;
            public string AttachedFileName;
            public byte[] AttachedFile;

            public C1LegislationType(int Id, int legislationId, string langCode, int version,
                DateTime versionDate, string name, int lastModified, int systemId, bool legEnabled,
                string attachedFileName, byte[] attachedFile)
            {
                // The parameter is named Id, the same as the field, so this. is needed here.
                // Without it the parameter would be assigned to itself and the field would stay 0.
                this.Id = Id;
                LegislationId = legislationId;
                LangCode = langCode;
                Version = version;
                VersionDate = versionDate;
                Name = name;
                LastModified = lastModified;
                SystemId = systemId;
                LegEnabled = legEnabled;
                AttachedFileName = attachedFileName;
                AttachedFile = attachedFile;
            }
        }

        /// <summary>
        /// One dated progress entry for an audited field. ProgressId holds a progress number as a
        /// plain int.
        /// </summary>
        public class C1AuditFieldProgressHistoryType
        {
            public int Id;
            public int AuditFieldId;
            public DateTime ProgressDate;
            public int ProgressId;

            public C1AuditFieldProgressHistoryType(int id, int auditFieldId, DateTime progressDate, int progressId)
            {
                Id = id;
                AuditFieldId = auditFieldId;
                ProgressDate = progressDate;
                ProgressId = progressId;
            }
        }

        /// <summary>
        /// Members take values None 0 and Custom1 1.
        /// </summary>
        public enum ProductCustomizationType
        {
            None,
            Custom1,
            /// <summary>
            /// Standard is an alias with the same value as None, so the two compare equal and
            /// cannot both appear as separate case labels in one switch. ToString on that value may
            /// return either name.
            /// </summary>
            Standard = None
        }
    }
}
