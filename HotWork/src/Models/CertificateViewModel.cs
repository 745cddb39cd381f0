/*
 * Carries a quiz session, its candidate and the admin settings to the certificate view.
 */
using Data;

namespace HotWork.Models
{
    public class CertificateViewModel
    {
        public QuizSessionHeader QuizSessionHeader { get; set; } = null!;
        public Candidate? Candidate { get; set; }

        public Admin? Admin { get; set; } = null!;
    }
}
