/*
 * Holds an Id, a NguoiDungId Guid, an optional (nullable) ChucVuId and a TrangThai flag.
 */
namespace API.Models
{
    public class NhanVien
    {
        public Guid Id { get; set; }
        public Guid NguoiDungId { get; set; }
        public Guid? ChucVuId { get; set; }
        public bool TrangThai { get; set; }
    }
}
