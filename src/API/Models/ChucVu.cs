/*
 * Holds a Guid Id and a Ten string that defaults to an empty string.
 */
namespace API.Models
{
    public class ChucVu
    {
        public Guid Id { get; set; }
        public string Ten { get; set; } = string.Empty;
    }
}
