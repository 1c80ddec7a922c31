/*
 * Plain data class whose six fields match the first six of NhanVienDTO; MappingProfile maps it
 * onto itself.
 */
namespace API.Models
{
    public class NguoiDung
    {
        public Guid Id { get; set; }
        public string Ho { get; set; } = string.Empty;
        public string Ten { get; set; } = string.Empty;
        public string Sdt { get; set; } = string.Empty;
        public string Gmail { get; set; } = string.Empty;
        public DateTime NgaySinh { get; set; }
    }
}
