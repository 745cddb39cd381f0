/*
 * Passes a request id to the error page, which shows it only when it is non-empty.
 */
namespace HotWork.Models
{
    public class ErrorViewModel
    {
        public string? RequestId { get; set; }

        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
    }
}
