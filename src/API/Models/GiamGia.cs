/*
 * Plain data class in which every numeric and date field is nullable and stays null when unset;
 * only Id, Ten and TrangThai always hold a value.
 */
namespace API.Models
{
    public class GiamGia
    {
        public string Id { get; set; } = string.Empty;
        public string Ten { get; set; } = string.Empty;
        /// <summary>
        /// PhanTramKhuyenMai is an int, while the money amounts below are float.
        /// </summary>
        public int? PhanTramKhuyenMai { get; set; }
        public float? SoTienKhuyenMai { get; set; }
        public float? SoTienToiThieu { get; set; }
        public int? Soluong { get; set; }
        public DateTime? NgayBatDau { get; set; }
        public DateTime? NgayKetThuc { get; set; }
        public bool TrangThai { get; set; }
        public string? MoTa { get; set; }
    }
}
