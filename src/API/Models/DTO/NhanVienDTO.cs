/*
 * Flat set of values that MappingProfile maps onto NhanVien; every string field starts as an empty
 * string rather than null.
 */
namespace API.Models.DTO
{
    public class NhanVienDTO
    {
        public Guid Id { get; set; }
        public string Ho { get; set; } = string.Empty;
        public string Ten { get; set; } = string.Empty;
        public string Sdt { get; set; } = string.Empty;
        public string Gmail { get; set; } = string.Empty;
        public DateTime NgaySinh { get; set; }
        public bool TrangThai { get; set; }
        public Guid NguoiDungId { get; set; }
        /// <summary>
        /// Nullable, unlike NguoiDungId, so a value can carry no ChucVuId.
        /// </summary>
        public Guid? ChucVuId { get; set; }
    }
}
