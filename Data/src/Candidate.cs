/*
 * Registration details of a person taking the quiz, with labels and required-field checks for the
 * sign-up form. First name, last name, company, email and the mobile number must all be given.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Data
{
    public class Candidate
    {
        public int CandidateId { get; set; }

        [Required]
        [DisplayName("First Name")]
        public string FirstName { get; set; }

        [Required]
        [DisplayName("Last Name")]
        public string LastName { get; set; }

        [Required]
        [DisplayName("Company Name")]
        public string Company { get; set; }

        [Required]
        public string Email { get; set; }

        /// <summary>
        /// UserName holds the mobile number entered on the form, as its display label shows.
        /// </summary>
        [Required]
        [DisplayName("Mobile Number (so that we may contact you whilst on site)")]
        public string UserName { get; set; }

        /// <summary>
        /// Password has no validation attributes, so it may be left null.
        /// </summary>
        public string Password { get; set; }

        public string PhotoUri { get; set; }

        [DisplayName("Uses Acetylene")]
        public bool UsesA { get; set; }
    }
}
