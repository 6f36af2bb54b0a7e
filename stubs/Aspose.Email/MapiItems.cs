// Stand-in for Aspose.Email's contact and calendar items. Their fields come from the message's
// <Property Name="…"> entries, each named after the member that reads it ("WorkAddress.City", "Email1.EmailAddress").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace Aspose.Email.Outlook
{
    public enum AppointmentSaveFormat
    {
        Ics
    }

    public abstract class MapiPropertySet
    {
        private readonly string prefix;

        internal MapiPropertySet(Dictionary<string, string> properties, string prefix = "")
        {
            Properties = properties;
            this.prefix = prefix;
        }

        internal Dictionary<string, string> Properties { get; }

        protected string Get([CallerMemberName] string name = null) =>
            Properties.TryGetValue(prefix + name, out var value) ? value : string.Empty;
    }

    public class MapiContact : MapiPropertySet, IMapiMessageItem
    {
        internal MapiContact(Dictionary<string, string> properties) : base(properties)
        {
        }

        public MapiContactNamePropertySet NameInfo => new MapiContactNamePropertySet(Properties);
        public MapiContactTelephonePropertySet Telephones => new MapiContactTelephonePropertySet(Properties);
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses => new MapiContactPhysicalAddressPropertySet(Properties);
        public MapiContactElectronicAddressPropertySet ElectronicAddresses => new MapiContactElectronicAddressPropertySet(Properties);
        public MapiContactProfessionalPropertySet ProfessionalInfo => new MapiContactProfessionalPropertySet(Properties);
        public MapiContactPersonalInfoPropertySet PersonalInfo => new MapiContactPersonalInfoPropertySet(Properties);
    }

    public class MapiContactNamePropertySet : MapiPropertySet
    {
        internal MapiContactNamePropertySet(Dictionary<string, string> properties) : base(properties)
        {
        }

        public string DisplayName => Get();
        public string GivenName => Get();
        public string MiddleName => Get();
        public string Surname => Get();
    }

    public class MapiContactTelephonePropertySet : MapiPropertySet
    {
        internal MapiContactTelephonePropertySet(Dictionary<string, string> properties) : base(properties)
        {
        }

        public string MobileTelephoneNumber => Get();
        public string BusinessTelephoneNumber => Get();
        public string HomeTelephoneNumber => Get();
    }

    public class MapiContactPhysicalAddressPropertySet : MapiPropertySet
    {
        internal MapiContactPhysicalAddressPropertySet(Dictionary<string, string> properties) : base(properties)
        {
        }

        public MapiContactPhysicalAddress WorkAddress => new MapiContactPhysicalAddress(Properties, "WorkAddress.");
        public MapiContactPhysicalAddress HomeAddress => new MapiContactPhysicalAddress(Properties, "HomeAddress.");
    }

    public class MapiContactPhysicalAddress : MapiPropertySet
    {
        internal MapiContactPhysicalAddress(Dictionary<string, string> properties, string prefix) : base(properties, prefix)
        {
        }

        public string City => Get();
        public string Country => Get();
        public string PostalCode => Get();
        public string StateOrProvince => Get();
        public string Street => Get();
    }

    public class MapiContactElectronicAddressPropertySet : MapiPropertySet
    {
        internal MapiContactElectronicAddressPropertySet(Dictionary<string, string> properties) : base(properties)
        {
        }

        public MapiContactElectronicAddress Email1 => new MapiContactElectronicAddress(Properties, "Email1.");
        public MapiContactElectronicAddress BusinessFax => new MapiContactElectronicAddress(Properties, "BusinessFax.");
        public MapiContactElectronicAddress HomeFax => new MapiContactElectronicAddress(Properties, "HomeFax.");
    }

    public class MapiContactElectronicAddress : MapiPropertySet
    {
        internal MapiContactElectronicAddress(Dictionary<string, string> properties, string prefix) : base(properties, prefix)
        {
        }

        public string EmailAddress => Get();
        public string FaxNumber => Get();
    }

    public class MapiContactProfessionalPropertySet : MapiPropertySet
    {
        internal MapiContactProfessionalPropertySet(Dictionary<string, string> properties) : base(properties)
        {
        }

        public string Title => Get();
        public string CompanyName => Get();
        public string DepartmentName => Get();
    }

    public class MapiContactPersonalInfoPropertySet : MapiPropertySet
    {
        internal MapiContactPersonalInfoPropertySet(Dictionary<string, string> properties) : base(properties)
        {
        }

        public string BusinessHomePage => Get();
    }

    public class MapiCalendar : MapiPropertySet, IMapiMessageItem
    {
        internal MapiCalendar(MapiMessage message) : base(message.Properties)
        {
            Subject = message.Subject;
            Body = message.Body;
        }

        public string Subject { get; }
        public string Body { get; }
        public string Location => Get();
        /// <summary>
        /// A missing or unparsable value throws FormatException in this stub, unlike Aspose.Email,
        /// which reads the start and end from date properties.
        /// </summary>
        public DateTime StartDate => DateTime.Parse(Get(), CultureInfo.InvariantCulture);
        public DateTime EndDate => DateTime.Parse(Get(), CultureInfo.InvariantCulture);

        // Writes a VCALENDAR with one VEVENT (RFC 5545).
        public void Save(string path, AppointmentSaveFormat format)
        {
            // The format argument is ignored and ICS is always written, whereas Aspose.Email can
            // also save an appointment as MSG.
            const string utc = "yyyyMMdd'T'HHmmss'Z'";
            File.WriteAllText(path, "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//NorreRen//Aspose.Email stand-in//EN\r\nBEGIN:VEVENT\r\n"
                + "UID:" + Guid.NewGuid() + "\r\n"
                + "DTSTAMP:" + DateTime.UtcNow.ToString(utc) + "\r\n"
                + "DTSTART:" + StartDate.ToUniversalTime().ToString(utc) + "\r\n"
                + "DTEND:" + EndDate.ToUniversalTime().ToString(utc) + "\r\n"
                + "SUMMARY:" + Escape(Subject) + "\r\n"
                + "LOCATION:" + Escape(Location) + "\r\n"
                + "DESCRIPTION:" + Escape(Body) + "\r\n"
                + "END:VEVENT\r\nEND:VCALENDAR\r\n");
        }

        private static string Escape(string text) =>
            text.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
    }
}
