/*
 * Holds only the password posted from the login form.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace HotWork.Models
{
    public class LoginViewModel
    {
       
        public string? Password { get; set; }
    }
}
