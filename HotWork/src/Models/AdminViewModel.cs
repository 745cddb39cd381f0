/*
 * Extends the Admin entity with an uploaded logo file for the admin form and copies fields between
 * the entity and the view model in both directions. Only the properties listed in the two mappers
 * are copied. The uploaded file is never carried into Admin, so saving a logo has to be handled
 * apart from these mappers.
 */
using Data;
using Microsoft.AspNetCore.Http;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema; 

namespace HotWork.Models
{
    public class AdminViewModel : Admin
    {
        /// <summary>
        /// Bound from a multipart form field named Image. It is nullable, so the form can be posted
        /// without a new logo.
        /// </summary>
        [DisplayName("Logo")]
        public IFormFile? Image { get; set; } 
        /// <summary>
        /// Builds a new object of exact type Admin rather than passing the view model on. Any Admin
        /// property not listed here keeps its default value, so a new column must be added here and
        /// in ToAdminViewModel or it is lost on a round trip.
        /// </summary>
        public static Admin FromAdminViewModel(AdminViewModel o)
        {
            return new Admin
            {
                Id = o.Id,
                Address1 = o.Address1,
                Address2 = o.Address2,
                Address3 = o.Address3,
                CompanyLogo1 = o.CompanyLogo1,
                CompanyLogo2 = o.CompanyLogo2,
                CompanyName = o.CompanyName,
                County = o.County,
                Language = o.Language,
                Password = o.Password,
                Postcode = o.Postcode,
                Town = o.Town,
                EmergencyTelephoneNumber = o.EmergencyTelephoneNumber,
                SiteContactName = o.SiteContactName,
                TestLifeSpanMonths = o.TestLifeSpanMonths,
                PassMark = o.PassMark,
                NumberOfQuestions = o.NumberOfQuestions,
            };
        }
        /// <summary>
        /// Mirror of FromAdminViewModel; Image stays null.
        /// </summary>
        public static AdminViewModel ToAdminViewModel(Admin o)
        {
            return new AdminViewModel
            {
                Id = o.Id,
                Address1 = o.Address1,
                Address2 = o.Address2,
                Address3 = o.Address3,
                CompanyLogo1 = o.CompanyLogo1,
                CompanyLogo2 = o.CompanyLogo2,
                CompanyName = o.CompanyName,
                County = o.County,
                Language = o.Language,
                Password = o.Password,
                Postcode = o.Postcode,
                Town = o.Town,
                EmergencyTelephoneNumber = o.EmergencyTelephoneNumber,
                SiteContactName = o.SiteContactName,
                TestLifeSpanMonths = o.TestLifeSpanMonths,
                PassMark = o.PassMark,
                NumberOfQuestions = o.NumberOfQuestions,
            };
        }
    }
}
