/*
 * Backs a Blazor form for adding or editing a voucher. OnInitialized fills formData from the
 * Voucher parameter, or with defaults when none is given, and sets discountType. HandleSubmit
 * builds a new GiamGia from formData and passes it to OnSave, and HandleOverlayClick raises
 * OnClose. Saving and closing are left to the parent through these two callbacks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.ComponentModel.DataAnnotations;
using API.Models;

namespace Admin.Components.Pages.GiamGia
{
    public partial class ThemSuaGiamGia : ComponentBase
    {
        [Parameter] public API.Models.GiamGia? Voucher { get; set; }
        [Parameter] public bool IsEdit { get; set; }
        [Parameter] public EventCallback OnClose { get; set; }
       [Parameter] public EventCallback<API.Models.GiamGia> OnSave { get; set; }

        /// <summary>
        /// Edits go into this separate object, so the Voucher parameter is not changed until the
        /// parent receives the new GiamGia through OnSave.
        /// </summary>
        private VoucherFormData formData = new VoucherFormData();
        /// <summary>
        /// Holds "percentage" or "fixed". HandleSubmit matches these exact strings, so any other
        /// value would drop both discount amounts.
        /// </summary>
        private string discountType = "percentage";
        private string[] selectedProducts = Array.Empty<string>();

        private List<ProductInfo> availableProducts = new List<ProductInfo>
        {
            new ProductInfo { Id = "SP001", Ten = "Sản phẩm A" },
            new ProductInfo { Id = "SP002", Ten = "Sản phẩm B" },
            new ProductInfo { Id = "SP003", Ten = "Sản phẩm C" },
            new ProductInfo { Id = "SP004", Ten = "Sản phẩm D" }
        };

        /// <summary>
        /// Blazor runs this once per component instance, so a new Voucher passed in later does not
        /// reset the form.
        /// </summary>
        protected override void OnInitialized()
        {
            if (Voucher != null)
            {
                // Edit mode - populate form with existing data
                formData = new VoucherFormData
                {
                    Id = Voucher.Id,
                    Ten = Voucher.Ten,
                    PhanTramKhuyenMai = Voucher.PhanTramKhuyenMai,
                    SoTienKhuyenMai = Voucher.SoTienKhuyenMai,
                    SoTienToiThieu = Voucher.SoTienToiThieu,
                    Soluong = Voucher.Soluong,
                    NgayBatDau = Voucher.NgayBatDau,
                    NgayKetThuc = Voucher.NgayKetThuc,
                    TrangThai = Voucher.TrangThai,
                    MoTa = Voucher.MoTa,
                    ApDungSanPham = false,
                    ApDungKhachHang = false,
                    LoaiKhachHang = ""
                };

                // A voucher with neither amount set opens as "fixed". For example,
                // PhanTramKhuyenMai = 10 opens as "percentage".
                discountType = Voucher.PhanTramKhuyenMai.HasValue ? "percentage" : "fixed";
            }
            else
            {
                // Create mode - set default values
                formData = new VoucherFormData
                {
                    Id = "",
                    Ten = "",
                    NgayBatDau = DateTime.Now,
                    NgayKetThuc = DateTime.Now.AddDays(30),
                    TrangThai = true,
                    Soluong = 100,
                    ApDungSanPham = false,
                    ApDungKhachHang = false,
                    LoaiKhachHang = ""
                };
            }
        }

        private async Task HandleSubmit()
        {
            // Keeps only the amount that matches discountType. For example, with "fixed", a
            // leftover PhanTramKhuyenMai of 15 and SoTienKhuyenMai of 50000, the result is null
            // and 50000. The ApDung and LoaiKhachHang fields are not copied.
            var voucher = new API.Models.GiamGia
            {
                Id = formData.Id,
                Ten = formData.Ten,
                PhanTramKhuyenMai = discountType == "percentage" ? formData.PhanTramKhuyenMai : null,
                SoTienKhuyenMai = discountType == "fixed" ? formData.SoTienKhuyenMai : null,
                SoTienToiThieu = formData.SoTienToiThieu,
                Soluong = formData.Soluong,
                NgayBatDau = formData.NgayBatDau,
                NgayKetThuc = formData.NgayKetThuc,
                TrangThai = formData.TrangThai,
                MoTa = formData.MoTa
            };

            await OnSave.InvokeAsync(voucher);
        }

        private async Task HandleOverlayClick()
        {
            await OnClose.InvokeAsync();
        }

        /// <summary>
        /// Edit model whose DataAnnotations attributes supply the validation rules and messages.
        /// </summary>
        public class VoucherFormData
        {
            [Required(ErrorMessage = "Mã voucher là bắt buộc")]
            public string Id { get; set; } = "";

            [Required(ErrorMessage = "Tên voucher là bắt buộc")]
            public string Ten { get; set; } = "";

            /// <summary>
            /// RangeAttribute treats null as valid, so an empty amount passes. Both amounts are
            /// checked whichever discountType is chosen.
            /// </summary>
            [Range(1, 100, ErrorMessage = "Phần trăm giảm giá phải từ 1% đến 100%")]
            public int? PhanTramKhuyenMai { get; set; }

            [Range(1000, float.MaxValue, ErrorMessage = "Số tiền giảm giá tối thiểu 1,000đ")]
            public float? SoTienKhuyenMai { get; set; }

            [Range(0, float.MaxValue, ErrorMessage = "Số tiền tối thiểu không được âm")]
            public float? SoTienToiThieu { get; set; }

            /// <summary>
            /// Required is needed here because Range alone would accept a null count.
            /// </summary>
            [Required(ErrorMessage = "Số lượng là bắt buộc")]
            [Range(1, int.MaxValue, ErrorMessage = "Số lượng phải lớn hơn 0")]
            public int? Soluong { get; set; }

            public DateTime? NgayBatDau { get; set; }
            public DateTime? NgayKetThuc { get; set; }
            public bool TrangThai { get; set; }
            public string? MoTa { get; set; }
            public bool ApDungSanPham { get; set; }
            public bool ApDungKhachHang { get; set; }
            public string? LoaiKhachHang { get; set; } = "";
        }

        public class ProductInfo
        {
            public string Id { get; set; } = "";
            public string Ten { get; set; } = "";
        }
    }
}
