/*
 * A Blazor modal for adding a ChucVu, with its render tree built by hand and drawn only while the
 * parent sets showModal. Its EditForm is bound to currentchucvu, and submitting the form runs
 * SaveChucVu. No validator component is added, so SaveChucVu's own blank-name check is what
 * refuses empty input. SaveChucVu shows a Swal.fire message through JS interop for each outcome,
 * POSTs non-blank names to "ChucVu", and then calls CloseModal. CloseModal replaces the model,
 * then invokes OnLoad before OnClose, so the parent reloads its data before it hides the modal.
 */
using Admin.Service.IService;
using API.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq.Expressions;

namespace Admin.Components.Pages.QuanLyNhanVien
{
    public class ThemChucVu : ComponentBase
    {
        /// <summary>
        /// Raised last by CloseModal, after the model is reset and OnLoad has run.
        /// </summary>
        [Parameter] public EventCallback OnClose { get; set; }
        /// <summary>
        /// Raised before OnClose on every close, including cancel and the X button, so the parent
        /// reloads even when nothing was saved.
        /// </summary>
        [Parameter] public EventCallback OnLoad { get; set; }
        /// <summary>
        /// Owned by the parent; while false, BuildRenderTree emits nothing at all.
        /// </summary>
        [Parameter] public bool showModal { get; set; } = false;
        [Inject]
        private IApiService apiService { get; set; } = null!;
        [Inject]
        private IJSRuntime JS { get; set; } = null!;
        /// <summary>
        /// Serves as both the EditForm Model and the InputText binding target; CloseModal replaces
        /// it so the next opening starts blank.
        /// </summary>
        ChucVu currentchucvu = new ChucVu();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (showModal)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "modal fade show d-block");
                builder.AddAttribute(2, "tabindex", "-1");
                builder.AddAttribute(3, "style", "background-color: rgba(0,0,0,0.5);");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "modal-dialog");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "modal-content");

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "modal-header");
                builder.AddMarkupContent(10, "<h5 class=\"modal-title\"><i class=\"fas fa-plus me-2\"></i>Thêm chức vụ</h5>");
                builder.OpenElement(11, "button");
                builder.AddAttribute(12, "type", "button");
                builder.AddAttribute(13, "class", "btn-close");
                // The header close button goes through CloseModal, so it also resets the model and
                // raises OnLoad.
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "modal-body");
                builder.OpenComponent<EditForm>(17);
                // Because CloseModal swaps in a new ChucVu, EditForm sees a different Model on the
                // next render and builds a fresh EditContext for it.
                builder.AddAttribute(18, "Model", currentchucvu);
                builder.AddAttribute(19, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveChucVu));
                // The EditContext argument is ignored; the lambda returns the BuildFormContent
                // method group as the RenderFragment.
                builder.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
                builder.CloseComponent();
                builder.CloseElement();

                // These three closes end modal-content, modal-dialog and the outer div, in that
                // order.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// This is a separate fragment, so its sequence numbers restart at 0 without clashing with
        /// BuildRenderTree's numbers.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-3");
            builder.AddMarkupContent(2, "<label class=\"form-label\">Tên chức vụ</label>");
            builder.OpenComponent<InputText>(3);
            builder.AddAttribute(4, "class", "form-control");
            builder.AddAttribute(5, "placeholder", "Nhập tên chức vụ");
            // Value, ValueChanged and ValueExpression together form the two-way binding; InputText
            // throws if ValueExpression is missing, and uses it to identify the field.
            builder.AddAttribute(6, "Value", currentchucvu.Ten);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => currentchucvu.Ten = value));
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<string>>)(() => currentchucvu.Ten));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex justify-content-end");
            builder.OpenElement(11, "button");
            // type="button" keeps Cancel from submitting the form.
            builder.AddAttribute(12, "type", "button");
            builder.AddAttribute(13, "class", "btn btn-secondary me-2");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            builder.AddMarkupContent(15, "<i class=\"fas fa-times me-2\"></i>Hủy");
            builder.CloseElement();
            // As a submit button inside the EditForm, this triggers OnValidSubmit and therefore
            // SaveChucVu.
            builder.AddMarkupContent(16, "<button type=\"submit\" class=\"btn btn-primary\"><i class=\"fas fa-save me-2\"></i>Lưu</button>");
            builder.CloseElement();
        }

        private async Task CloseModal()
        {
            currentchucvu = new ChucVu();
            await OnLoad.InvokeAsync();
            await OnClose.InvokeAsync();
        }

        private async Task SaveChucVu()
        {
            // Whitespace-only names count as empty. This path returns before any HTTP call and
            // leaves the modal open so the name can be typed.
            if (string.IsNullOrWhiteSpace(currentchucvu.Ten))
            {
                await JS.InvokeVoidAsync("Swal.fire", new
                {
                    icon = "warning",
                    title = "Thêm thất bại!",
                    text = "Chưa nhập tên chức vụ",
                    confirmButtonText = "OK"
                });
                return;
            }
            // Only a null result is treated as failure; either way the modal is closed afterwards.
            var result = await apiService.PostAsync<ChucVu, ChucVu>("ChucVu", currentchucvu);
            if (result != null)
            {
                await JS.InvokeVoidAsync("Swal.fire", new
                {
                    icon = "success",
                    title = "Thành công",
                    text = "Thêm chức vụ thành công."
                });
            }
            else
            {
                await JS.InvokeVoidAsync("Swal.fire", new
                {
                    icon = "warning",
                    title = "Lỗi!",
                    text = "Có lỗi khi lưu chức vụ."
                });
            }
            // Runs after both success and failure, so a failed name is discarded rather than left
            // in the form for a retry.
            await CloseModal();
        }
    }
}
