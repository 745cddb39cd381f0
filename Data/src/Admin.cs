/*
 * Holds company, site address and quiz settings for the admin screens, with data-annotation
 * attributes that supply validation messages and form labels. Numeric settings such as certificate
 * expiry, pass mark and question count are stored as strings and checked by range attributes, so
 * code that uses them must parse the text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;


namespace Data
{
    public class Admin
    {
        public int Id { get; set; }

        /// <summary>
        /// Required rejects null or empty text, and the length must be 4 to 30 characters.
        /// </summary>
        [Required]
        [StringLength(30, ErrorMessage = "Minimum length is 4 characters", MinimumLength = 4)]
        [DisplayName("Password")]
        public string Password { get; set; }

        /// <summary>
        /// This field is not required, so null passes; when a value is given it must be 2 to 50
        /// characters.
        /// </summary>
        [StringLength(50, ErrorMessage = "Name is too short", MinimumLength = 2)]
        [DisplayName("Company Name")]
        public string CompanyName { get; set; }

        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }

        [DisplayName("Company Logo")]
        public string CompanyLogo1 { get; set; }
        public string CompanyLogo2 { get; set; }

        public string Language { get; set; }

        /// <summary>
        /// RangeAttribute converts the string to an int before comparing, so "6" passes and "13"
        /// fails; null or empty text is not rejected here.
        /// </summary>
        [Range(1, 12, ErrorMessage = "Please enter number between 1 and 12")]
        [DisplayName("Certificate Expiry (Months)")]
        public string TestLifeSpanMonths { get; set; }

        [DisplayName("Site Contact")]
        [StringLength(30, ErrorMessage = "Name is too short", MinimumLength = 2)]
        public string SiteContactName { get; set; }

        [DisplayName("Site Emergency Telephone")]
        [StringLength(30, ErrorMessage = "Name is too short", MinimumLength = 2)]
        public string EmergencyTelephoneNumber { get; set; }

        [DisplayName("Mark Required to Pass")]
        [Range(0, 20, ErrorMessage = "Please enter number between 0 and 20")]
        public string PassMark { get; set; }

        [DisplayName("Number of Questions")]
        [Range(0, 20, ErrorMessage = "Please enter number between 5 and 20")]
        public string NumberOfQuestions { get; set; }


        /// <summary>
        /// Address3 is shown on forms as the site name and starts as an empty string rather than
        /// null, unlike the other address fields.
        /// </summary>
        [StringLength(50, ErrorMessage = "Name is too short", MinimumLength = 2)]
        [DisplayName("Site Name")]
        public string Address3 { get; set; } = string.Empty;
    }
}
