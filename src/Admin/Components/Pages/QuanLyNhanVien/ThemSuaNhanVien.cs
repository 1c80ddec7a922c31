/*
 * Shows a modal form for creating or editing an employee, built by hand with RenderTreeBuilder
 * instead of Razor markup. The form binds to a working copy, currentnhanvien. In edit mode,
 * OnParametersSetAsync refreshes that copy from the nv parameter. A valid submit goes to
 * SaveNhanVien, which checks the name and age and then writes two records through the API: a
 * NguoiDung and a NhanVien that refers to it by NguoiDungId. A nested ThemChucVu dialog is
 * rendered next to the form, and its OnLoad reloads the position list that fills the select.
 */
using Admin.Service;
using Admin.Service.IService;
using API.Models;
using API.Models.DTO;
using AutoMapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Admin.Components.Pages.QuanLyNhanVien
{
    public class ThemSuaNhanVien: ComponentBase
    {
        [Parameter] public EventCallback OnClose { get; set; }
        [Parameter] public EventCallback OnLoad { get; set; }
        /// <summary>
        /// Only the dialog markup depends on this flag; the stylesheet link and the nested
        /// ThemChucVu component are emitted on every render.
        /// </summary>
        [Parameter] public bool showModal { get; set; } = false;
        /// <summary>
        /// Selects the dialog title, the Put versus Post branch in SaveNhanVien, and whether
        /// OnParametersSetAsync copies nv into the working copy.
        /// </summary>
        [Parameter] public bool isEdit { get; set; } = false;
        [Inject]
        private IMapper _mapper { get; set; }
        [Inject]
        private IApiService apiService { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }
        [Parameter]
        public NhanVienDTO nv { get; set; } = new NhanVienDTO();
        /// <summary>
        /// Working copy that the EditForm edits, so typing does not change the parent's nv until a
        /// save succeeds and the parent reloads.
        /// </summary>
        NhanVienDTO currentnhanvien = new NhanVienDTO { NgaySinh = DateTime.Now };
        /// <summary>
        /// Filled by OnInitializedAsync; until that call returns, the select shows only its
        /// placeholder option.
        /// </summary>
        private List<ChucVu> chucVus = new List<ChucVu>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position so the renderer can match frames
            // between renders; the two title branches use separate numbers (13 and 14) for that
            // reason.
            builder.AddMarkupContent(0, "<link href=\"css/ThemSuaGiamGia.css\" rel=\"stylesheet\">");
            if (showModal)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "modal fade show d-block");
                builder.AddAttribute(3, "tabindex", "-1");
                builder.AddAttribute(4, "style", "background-color: rgba(0,0,0,0.5);");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "modal-dialog modal-lg");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "modal-content");

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "modal-header");
                builder.OpenElement(11, "h5");
                builder.AddAttribute(12, "class", "modal-title");
                if (isEdit)
                {
                    builder.AddMarkupContent(13, "<div><i class=\"fas fa-edit me-2\"></i>Chỉnh sửa Nhân Viên</div>");
                }
                else
                {
                    builder.AddMarkupContent(14, "<div><i class=\"fas fa-plus me-2\"></i>Thêm nhân viên mới</div>");
                }
                builder.CloseElement();
                builder.OpenElement(15, "button");
                builder.AddAttribute(16, "type", "button");
                builder.AddAttribute(17, "class", "btn-close");
                // The close button goes through CloseModal, so it resets the form and fires the
                // parent's OnLoad as well as OnClose.
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "modal-body");
                builder.OpenComponent<EditForm>(21);
                // CloseModal and OnParametersSetAsync replace this instance rather than mutating
                // it, and EditForm then builds a fresh EditContext, which drops earlier validation
                // messages.
                builder.AddAttribute(22, "Model", currentnhanvien);
                // Fires only after DataAnnotationsValidator reports no errors; SaveNhanVien's own
                // name and age checks run after that.
                builder.AddAttribute(23, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveNhanVien));
                // The EditContext argument is ignored; BuildFormContent reads currentnhanvien
                // directly.
                builder.AddAttribute(24, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.OpenComponent<ThemChucVu>(25);
            builder.AddComponentParameter(26, "showModal", showChucVu);
            // Closing the nested dialog only clears the flag; because the callback targets this
            // component, it re-renders afterwards.
            builder.AddComponentParameter(27, "OnClose", EventCallback.Factory.Create(this, () => showChucVu = false));
            // Rerunning OnInitializedAsync refetches the position list, so a position just added
            // in the nested dialog appears in the select.
            builder.AddComponentParameter(28, "OnLoad", EventCallback.Factory.Create(this, OnInitializedAsync));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // The validator checks the data annotations on the DTO, and the summary lists every
            // failing field above the inputs.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(1);
            builder.AddAttribute(2, "class", "text-danger");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            // Each AddTextField call gets its own outer sequence number, and the region it opens
            // lets its inner numbering restart at zero.
            AddTextField(builder, 5, "Họ *", "Nhập họ", currentnhanvien.Ho, value => currentnhanvien.Ho = value, () => currentnhanvien.Ho);
            AddTextField(builder, 6, "Tên *", "Nhập tên", currentnhanvien.Ten, value => currentnhanvien.Ten = value, () => currentnhanvien.Ten);
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row");
            AddTextField(builder, 9, "Số điện thoại *", "Nhập số điện thoại", currentnhanvien.Sdt, value => currentnhanvien.Sdt = value, () => currentnhanvien.Sdt);
            AddTextField(builder, 10, "Email *", "Nhập email", currentnhanvien.Gmail, value => currentnhanvien.Gmail = value, () => currentnhanvien.Gmail);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mb-3");
            builder.AddMarkupContent(13, "<label class=\"form-label\">Ngày Sinh</label>");
            // Bound to a non-nullable DateTime, so the field always holds a date; the working copy
            // starts with one for that reason.
            builder.OpenComponent<InputDate<DateTime>>(14);
            builder.AddAttribute(15, "class", "form-control");
            builder.AddAttribute(16, "Value", currentnhanvien.NgaySinh);
            builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => currentnhanvien.NgaySinh = value));
            builder.AddAttribute(18, "ValueExpression", (Expression<Func<DateTime>>)(() => currentnhanvien.NgaySinh));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "mb-3");
            builder.AddMarkupContent(21, "<label class=\"form-label\">Chức vụ</label>");
            // The placeholder option's value is Guid.Empty, not null, so choosing it stores
            // Guid.Empty in ChucVuId.
            builder.OpenComponent<InputSelect<Guid?>>(22);
            builder.AddAttribute(23, "Value", currentnhanvien.ChucVuId);
            builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value => currentnhanvien.ChucVuId = value));
            builder.AddAttribute(25, "ValueExpression", (Expression<Func<Guid?>>)(() => currentnhanvien.ChucVuId));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(options =>
            {
                options.OpenElement(0, "option");
                options.AddAttribute(1, "value", Guid.Empty);
                options.AddContent(2, "-- Chức vụ --");
                options.CloseElement();
                foreach (var g in chucVus)
                {
                    options.OpenElement(3, "option");
                    options.AddAttribute(4, "value", g.Id);
                    options.AddContent(5, g.Ten);
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();
            // type="button" keeps this click from submitting the form; it only sets showChucVu so
            // the nested dialog opens.
            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "type", "button");
            builder.AddAttribute(51, "class", "btn btn-outline-primary btn-sm ms-2");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ThemChucVu));
            builder.AddMarkupContent(53, "<i class=\"fas fa-plus me-1\"></i>Thêm chức vụ");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-md-6");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "mb-3");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "form-check");
            // Toggles TrangThai; a new record starts with the DTO's default value for this field.
            builder.OpenComponent<InputCheckbox>(35);
            builder.AddAttribute(36, "class", "form-check-input");
            builder.AddAttribute(37, "Value", currentnhanvien.TrangThai);
            builder.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => currentnhanvien.TrangThai = value));
            builder.AddAttribute(39, "ValueExpression", (Expression<Func<bool>>)(() => currentnhanvien.TrangThai));
            builder.CloseComponent();
            builder.AddMarkupContent(40, "<label class=\"form-check-label\">Trạng thái hoạt động</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "d-flex justify-content-end");
            // The cancel button is also type="button", so it skips validation and goes straight to
            // CloseModal.
            builder.OpenElement(43, "button");
            builder.AddAttribute(44, "type", "button");
            builder.AddAttribute(45, "class", "btn btn-secondary me-2");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            builder.AddMarkupContent(47, "<i class=\"fas fa-times me-2\"></i>Hủy");
            builder.CloseElement();
            // Being a submit button inside the EditForm, it triggers validation and then
            // OnValidSubmit.
            builder.AddMarkupContent(48, "<button type=\"submit\" class=\"btn btn-primary\"><i class=\"fas fa-save me-2\"></i>Lưu</button>");
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one labelled InputText in a half-width column, followed by its
        /// ValidationMessage. value is read at render time, setValue writes edits back, and
        /// valueExpression tells both the input and the message which model field they belong to.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string placeholder, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            // The region gives numbers 0–14 their own scope, so repeated calls with different
            // outer sequences do not clash.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-6");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mb-3");
            builder.OpenElement(4, "label");
            builder.AddAttribute(5, "class", "form-label");
            builder.AddContent(6, label);
            builder.CloseElement();
            builder.OpenComponent<InputText>(7);
            builder.AddAttribute(8, "class", "form-control");
            builder.AddAttribute(9, "placeholder", placeholder);
            builder.AddAttribute(10, "Value", value);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(12, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(13);
            builder.AddAttribute(14, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Also invoked through the nested dialog's OnLoad, so it must stay safe to call more than
        /// once.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            chucVus = await apiService.GetAsync<List<ChucVu>>("ChucVu");
        }
        /// <summary>
        /// Replaces the working copy with a blank DTO dated today, then asks the parent to reload
        /// its data and afterwards to hide the dialog.
        /// </summary>
        private async Task CloseModal()
        {
            currentnhanvien = new NhanVienDTO { NgaySinh = DateTime.Today };
            await OnLoad.InvokeAsync();
            await OnClose.InvokeAsync();

        }
        private bool showChucVu = false;

        /// <summary>
        /// Runs as an event handler, so the component re-renders and passes showModal = true to
        /// ThemChucVu.
        /// </summary>
        private void ThemChucVu()
        {
            showChucVu = true;
        }
      
        /// <summary>
        /// Runs three checks in order (a blank name, invalid characters, age under 13); any failure
        /// shows a SweetAlert warning and returns without calling the API. Edit mode then Puts both
        /// records and create mode Posts them, and every path that reaches the API ends by closing
        /// the dialog.
        /// </summary>
        private async Task SaveNhanVien()
        {
            // Rejects only when both Ho and Ten are blank; filling in either one passes this
            // check.
            if (string.IsNullOrWhiteSpace(currentnhanvien.Ten)&& string.IsNullOrWhiteSpace(currentnhanvien.Ho)) 
            {
                await JS.InvokeVoidAsync("Swal.fire", new
                {
                    icon = "warning",
                    title = (isEdit ? "Sửa" : "Thêm") + " thất bại!",
                    text = "Chưa nhập thông tin Họ Tên",
                    confirmButtonText = "OK"
                });
                return;
            }
            // The pattern matches any digit or any character that is neither a letter, a digit nor
            // whitespace, so "Văn An" passes while "An2" or "An-Bình" fails. A blank field skips
            // the test.
            if ((!string.IsNullOrWhiteSpace(currentnhanvien.Ten) && Regex.IsMatch(currentnhanvien.Ten, @"[\d]|[^\p{L}0-9\s]")) ||
                (!string.IsNullOrWhiteSpace(currentnhanvien.Ho) && Regex.IsMatch(currentnhanvien.Ho, @"[\d]|[^\p{L}0-9\s]")) )
            {
                await JS.InvokeVoidAsync("Swal.fire", new
                {
                    icon = "warning",
                    title = (isEdit ? "Sửa" : "Thêm") + " thất bại!",
                    text = "Họ hoặc tên chứa ký tự đặc biệt",
                    confirmButtonText = "OK"
                });
                return;

            }

                // Takes the difference in years, then subtracts one if this year's birthday is
                // still ahead; for example, with a birthday in June checked in March thirteen
                // calendar years later, 13 becomes 12.
                DateTime today = DateTime.Today;
            int age = today.Year - currentnhanvien.NgaySinh.Year;
            if (currentnhanvien.NgaySinh.Date > today.AddYears(-age)) age--;

            // An age of 12 or less fails here, so the youngest accepted employee is exactly 13
            // today.
            if (age < 13)
            {
                await JS.InvokeVoidAsync("Swal.fire", new
                {
                    icon = "warning",
                    title = "Tuổi không hợp lệ!",
                    text = "Nhân viên phải từ 13 tuổi trở lên.",
                    confirmButtonText = "OK"
                });
                return;
            }
            if (isEdit)
            {
                if (nv != null)
                {
                    // Copies the working copy's NguoiDungId so the Put updates the existing user
                    // row linked to this employee.
                    var nguoiDung = new NguoiDung
                    {
                        Id = currentnhanvien.NguoiDungId,
                        Ho = currentnhanvien.Ho,
                        Ten = currentnhanvien.Ten,
                        Sdt = currentnhanvien.Sdt,
                        Gmail = currentnhanvien.Gmail,
                        NgaySinh = currentnhanvien.NgaySinh,
                    };
                    // The two updates run one after the other, and the second runs even if the
                    // first returns false; success is reported only when both return true.
                    var resultNg = await apiService.PutAsync<NguoiDung>("NguoiDung", _mapper.Map<NguoiDung>(nguoiDung));
                    bool resultNh = await apiService.PutAsync<NhanVien>("NhanVien", _mapper.Map<NhanVien>(currentnhanvien));
                    if (resultNg && resultNh)
                    {
                        await JS.InvokeVoidAsync("Swal.fire", new
                        {
                            icon = "success",
                            title = "Thành công",
                            text = "Sửa nhân viên thành công."
                        });
                    }
                    else
                    {
                        await JS.InvokeVoidAsync("Swal.fire", new
                        {
                            icon = "warning",
                            title = "Lỗi!",
                            text = "Có lỗi khi lưu nhân viên."
                        });
                    }
                }
                else
                {
                    await JS.InvokeVoidAsync("Swal.fire", new
                    {
                        icon = "warning",
                        title = "Lỗi hệ thống!",
                        text = "Nhân viên không tồn tại",
                        confirmButtonText = "OK"
                    });
                    CloseModal();
                    return;

                }
               
            }
            else
            {
                // No Id is set here; the Post returns the created record carrying its assigned Id.
                var nguoiDung = new NguoiDung
                {
                    Ho = currentnhanvien.Ho,
                    Ten = currentnhanvien.Ten,
                    Sdt = currentnhanvien.Sdt,
                    Gmail = currentnhanvien.Gmail,
                    NgaySinh = currentnhanvien.NgaySinh,
                };
                // The returned NguoiDung's Id is written into NguoiDungId before the NhanVien
                // Post, which is what links the employee to the new user.
                var result = await apiService.PostAsync<NguoiDung, NguoiDung>("NguoiDung", _mapper.Map<NguoiDung>(nguoiDung));
                NhanVien resultNV = null;
                if (result != null)
                {
                    currentnhanvien.NguoiDungId = result.Id;
                    resultNV = await apiService.PostAsync<NhanVien, NhanVien>("NhanVien", _mapper.Map<NhanVien>(currentnhanvien));
                }
                // Success requires both Posts to return an object; if the first returns null, the
                // second is never sent.
                if (result != null && resultNV != null)
                {
                    await JS.InvokeVoidAsync("Swal.fire", new
                    {
                        icon = "success",
                        title = "Thành công",
                        text = "Thêm nhân viên thành công."
                    });
                }
                else
                {
                    await JS.InvokeVoidAsync("Swal.fire", new
                    {
                        icon = "warning",
                        title = "Lỗi!",
                        text = "Có lỗi khi lưu nhân viên."
                    });
                }
            }
            // Reached after either branch, whatever the API results were, so the parent reloads
            // even after a failed save.
            CloseModal();
        }
        /// <summary>
        /// On every parameter update in edit mode, nv is copied field by field into a new DTO; a
        /// parent re-render during editing therefore discards the user's unsaved changes.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (isEdit)
            {
                currentnhanvien = new NhanVienDTO { Id = nv.Id, Ho = nv.Ho, Ten = nv.Ten, Gmail = nv.Gmail, Sdt = nv.Sdt, TrangThai = nv.TrangThai, NgaySinh = nv.NgaySinh, NguoiDungId = nv.NguoiDungId, ChucVuId = nv.ChucVuId };


            }
        }
    }
}
