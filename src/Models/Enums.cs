/*
 * Declares enumerations only, with no behaviour of their own, and every member has an explicit
 * number. Request uses RequestType for its Type and RequestStatus for its Status. Some enums share
 * member names but not always the same numbers, so values should be matched by name rather than
 * passed between enums as raw integers.
 */
using System;

// Holds the enums only; refer to them as Enums.Name, or by name under using IPatient.Models.Enums.
namespace IPatient.Models.Enums
{
        /// <summary>
        /// Values run 0 to 3 in order; casting an int outside that range still compiles and gives
        /// an unnamed value rather than an error.
        /// </summary>
        public enum AccountTypeID
        {
            Center = 0,
            Reference = 1,
            Consultant = 2,
            Patient = 3
        }

        public enum ApplicationVariableType
        {
            Integer = 0,
            Decimal = 1,
            String = 2,
            Date = 3,
        }

        public enum ApplicationVariables
        {
            FromEmail = 0,
            SMTPServer = 1,
            Port = 2,
            EmaiUser = 3,
            FromEmailPassword = 4,
            TempPath = 5,
            AdminEmail = 6,
            ApplicationRootPath = 7,
            EnableSsl = 8
        }

        /// <summary>
        /// Numbering starts at 1, so default(Apps) is 0 and matches no member.
        /// </summary>
        public enum Apps
        {
            Whatsapp = 1,
            Twitter = 2,
            Instagram = 3,
            Facebbook = 4,
            Youtube = 5,
            Linkedin = 6,
        }

        public enum AttachmentType
        {
            PatientReport = 0,
            ManagementReports = 1,
            AdminReports = 2
        }

        public enum DataState
        {
            Fetching = 0,
            Error = 1,
            Fetched = 2,
            Idol = 3,
        }


        public enum EmailTemplateVariableType
        {
            Encrypted = 0,
            Date = 1,
            DateTime = 2
        }

        public enum EmailTemplateVariables
        {
            ApplicationId = 0,
            UserId = 1
        }

        /// <summary>
        /// Starts at 1 like Apps, so an unset EmailTemplates value is 0 and names no template.
        /// </summary>
        public enum EmailTemplates
        {
            SampleRequest = 1,
            MedicineRequest = 2,
            OnlineDoctor = 3,
            Radiology = 4,
            HomeCare = 5,
            Ambulance = 6,
            AppointmentAtMedicalCenter = 7
        }

        /// <summary>
        /// UNKNOWN is sent when a patient has no marital status (0).
        /// </summary>
        public enum MaritalStatus
        {
            /// <summary>
            /// The only member; PatientInfo.MaritalStatus is a byte, so a comparison needs a cast,
            /// e.g. (byte)MaritalStatus.UNKNOWN is 1.
            /// </summary>
            UNKNOWN = 1
        }

        /// <summary>
        /// UNKNOWN is sent when a patient has no sex (0); it is the "Not Specified" gender.
        /// </summary>
        public enum Gender
        {
            /// <summary>
            /// The only member, with value 3; 0 to 2 have no name here, and PatientInfo.Sex is a
            /// byte, so (byte)Gender.UNKNOWN gives 3.
            /// </summary>
            UNKNOWN = 3
        }

        public enum NotificationType
        {
            Case = 0,
            Merge = 1,
            Info = 2
        }

        public enum PaymentType
        {
            COD = 0,
            Banking = 1
        }

        public enum PropmptType
        {
            Sucess = 0,
            Error = 1,
            Required = 2,
            Prompt = 3
        }

        public enum Relations
        {
            Self = 0,
            Spouse = 1,
            Child = 2,
            Parent = 3,
            GrandParent = 4,
            Sibling = 5,
            Friend = 6,
            Relative = 7,
            Neighbour = 8,
            Colleague = 9,
            Others = 10
        }

        /// <summary>
        /// Request.Status holds these values; a status kept as a number maps back through these
        /// fixed values, e.g. 6 is Cancelled.
        /// </summary>
        public enum RequestStatus
        {
            Scheduled = 0,
            Needs_Assignment = 1,
            Assigned = 2,
            Reached = 3,
            Collected = 4,
            Delivered = 5,
            Cancelled = 6,
            Problem = 7,
            Offline_in_progress = 8,
            Unverified = 9
        }

        /// <summary>
        /// Case and Merge match NotificationType by number, but Info is 3 here and 2 there, so
        /// casting NotificationType.Info through its number gives RequestType.Medicine.
        /// </summary>
        public enum RequestType
        {
            Case = 0,
            Merge = 1,
            Medicine = 2,
            Info = 3
        }

        public enum SMSProvider
        {
            SMS4Connect = 0,
            Pringer = 1,
            Premiumsms = 2,
        }

        public enum Tables
        {
            Patient = 0,
            Case = 1,
            CaseDetail = 2,
            Reference = 3,
            Center = 4,
            Consultant = 5
        }

        public enum TestType
        {
            SingleTest = 0,
            Parameterized = 1,
            Profile = 2,
            Package = 3
        }

        public enum TrackHealthType
        {
            BP = 0,
            Medicine = 1,
            Sugar = 2,
            Weight = 3
        }

        /// <summary>
        /// Starts at 1, and Date is 2 here but 1 in EmailTemplateVariableType, so the two cannot be
        /// exchanged by number.
        /// </summary>
        public enum VariableType
        {
            Password = 1,
            Date = 2,
            Time = 3,
            DateTime = 4,
            Encrypted = 5,
        }
}
