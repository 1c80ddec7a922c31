/*
 * Blazor admin page that lists vouchers from an in-memory list, with status tabs, a text search, a
 * percentage/fixed filter, paging, per-row view, edit, copy and delete actions, and Excel export
 * and import. BuildRenderTree reads the UI state fields and draws the table from MatchingVouchers,
 * which applies the search, tab and type filter. FilteredVouchers then cuts out the current page,
 * and totalPages counts the pages. Event handlers change those fields or the list, and the
 * component re-renders after each handler returns. Create and edit both open ThemSuaGiamGia, whose
 * OnSave goes to SaveVoucher, and selectedVoucher tells it whether to add or replace.
 */
using Admin.Components.Pages.GiamGia;
using API.Models;
using MiniExcelLibs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net;

namespace Admin.Components.Pages.GiamGia
{
    /// <summary>
    /// Routable at /quanlygiamgia; the page builds its markup by hand in BuildRenderTree rather
    /// than from a template.
    /// </summary>
    [Route("/quanlygiamgia")]
    public class QuanLyGiamGia : ComponentBase
    {
        /// <summary>
        /// Either "all" or one of the values GetVoucherStatus returns ("active", "expired",
        /// "draft"); MatchingVouchers compares it with each voucher's status.
        /// </summary>
        private string activeTab = "all";
        /// <summary>
        /// Matched case-insensitively against Id and Ten; an empty string lets every voucher
        /// through.
        /// </summary>
        private string searchTerm = "";
        /// <summary>
        /// "all", "percentage" or "fixed", matching the Key values in DiscountTypes.
        /// </summary>
        private string discountFilter = "all";
        /// <summary>
        /// Set by ShowFilterModal and cleared only by SetDiscountFilter, so the type buttons stay
        /// visible until one is picked.
        /// </summary>
        private bool showFilter = false;
        /// <summary>
        /// Shows the InputFile picker; ImportFile clears it only after a successful import, so the
        /// picker stays up to retry after a failure.
        /// </summary>
        private bool showImport = false;
        private bool showCreateModal = false;
        /// <summary>
        /// One-based; every change to search, tab or type filter puts it back to 1.
        /// </summary>
        private int currentPage = 1;
        /// <summary>
        /// Fixed page size used by FilteredVouchers, totalPages and the "showing x to y" label.
        /// </summary>
        private int pageSize = 10;
        /// <summary>
        /// Null means the modal is in create mode; EditVoucher sets it to the row being edited, and
        /// SaveVoucher uses it to find the entry to replace.
        /// </summary>
        private API.Models.GiamGia? selectedVoucher = null;

        /// <summary>
        /// Seed data and the only store: add, edit, copy, delete and import all change this list,
        /// so changes live only as long as this component instance.
        /// </summary>
        private List<API.Models.GiamGia> vouchers = new List<API.Models.GiamGia>
        {
            new API.Models.GiamGia
            {
                Id = "VOU001",
                Ten = "Khuyến mãi mùa hè",
                PhanTramKhuyenMai = 20,
                SoTienToiThieu = 100000,
                Soluong = 1000,
                NgayBatDau = new DateTime(2024, 6, 1),
                NgayKetThuc = new DateTime(2024, 8, 31),
                TrangThai = true
            },
            new API.Models.GiamGia
            {
                Id = "VOU002",
                Ten = "Voucher người dùng mới",
                SoTienKhuyenMai = 50000,
                SoTienToiThieu = 200000,
                Soluong = 500,
                NgayBatDau = new DateTime(2024, 7, 1),
                NgayKetThuc = new DateTime(2024, 12, 31),
                TrangThai = true
            },
            new API.Models.GiamGia
            {
                Id = "VOU003",
                Ten = "Flash Sale Weekend",
                PhanTramKhuyenMai = 30,
                SoTienToiThieu = 500000,
                Soluong = 200,
                NgayBatDau = new DateTime(2024, 7, 10),
                NgayKetThuc = new DateTime(2024, 7, 15),
                TrangThai = false
            }
        };

        /// <summary>
        /// Supplied by dependency injection before the first render; used for the Swal.fire dialogs
        /// and the downloadFile call.
        /// </summary>
        [Inject]
        private IJSRuntime JSRuntime { get; set; } = null!;

        // Stats data
        private List<StatCard> Stats = new List<StatCard>
        {
            new StatCard { Label = "Tổng voucher", Value = "1,234", Icon = "fas fa-gift", Color = "bg-blue-500" },
            new StatCard { Label = "Đang hoạt động", Value = "856", Icon = "fas fa-chart-line", Color = "bg-green-500" },
            new StatCard { Label = "Đã sử dụng", Value = "15,432", Icon = "fas fa-users", Color = "bg-purple-500" },
            new StatCard { Label = "Tiết kiệm", Value = "2.5M", Icon = "fas fa-percent", Color = "bg-orange-500" }
        };

        // Tab data
        private List<TabItem> Tabs = new List<TabItem>
        {
            new TabItem { Key = "all", Label = "Tất cả" },
            new TabItem { Key = "active", Label = "Hoạt động" },
            new TabItem { Key = "expired", Label = "Hết hạn" },
            new TabItem { Key = "draft", Label = "Nháp" }
        };

        // Discount types of the filter panel, as ThemSuaGiamGia names them
        private List<TabItem> DiscountTypes = new List<TabItem>
        {
            new TabItem { Key = "all", Label = "Tất cả" },
            new TabItem { Key = "percentage", Label = "Phần trăm" },
            new TabItem { Key = "fixed", Label = "Cố định" }
        };

        /// <summary>
        /// Sequence numbers are fixed per call site so the renderer can match frames between
        /// renders; inside loops every item reuses the same numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The stylesheet link is emitted as raw markup on every render, ahead of the page
            // content.
            builder.AddMarkupContent(0, "<link href=\"css/QuanLyGiamGia.css\" rel=\"stylesheet\">");
            builder.OpenComponent<PageTitle>(1);
            // PageTitle receives its text as a ChildContent fragment that adds one markup frame.
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(3, "Quản lý Voucher")));
            builder.CloseComponent();

            // Header
            builder.OpenElement(5, "div");
            // Outer header bar; it is closed by the last of the four CloseElement calls after the
            // create button.
            builder.AddAttribute(6, "class", "bg-white shadow-sm");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "max-w-7xl mx-auto px-4 sm:px-6 lg:px-8");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "flex justify-between items-center py-6");
            // Static heading and subtitle go out as one markup frame because they never change.
            builder.AddMarkupContent(11, "<div><h1 class=\"text-2xl font-bold text-gray-900\">Quản lý Voucher</h1> "
                + "<p class=\"text-gray-600\">Quản lý và theo dõi các voucher khuyến mãi</p></div> ");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "flex space-x-3");

            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "class", "flex items-center px-4 py-2 text-gray-600 border border-gray-300 rounded-md hover:bg-gray-50");
            // ExportToExcel writes the whole list, not only the filtered or paged rows.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToExcel));
            builder.AddMarkupContent(17, "<i class=\"fas fa-download w-4 h-4 mr-2\"></i> Xuất Excel ");
            builder.CloseElement();

            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "flex items-center px-4 py-2 text-gray-600 border border-gray-300 rounded-md hover:bg-gray-50");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportFromExcel));
            builder.AddMarkupContent(22, "<i class=\"fas fa-upload w-4 h-4 mr-2\"></i> Nhập Excel ");
            builder.CloseElement();
            // The file picker appears beside the import button only after ImportFromExcel has set
            // showImport.
            if (showImport)
            {
                // A region starts a fresh sequence scope, so the picker's frames can number from 0
                // without clashing with the outer numbers.
                builder.OpenRegion(23);
                builder.OpenComponent<InputFile>(0);
                // ImportFile runs when a file is chosen; the accept attribute only narrows the
                // browser's file dialog to .xlsx.
                builder.AddComponentParameter(1, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, ImportFile));
                builder.AddAttribute(2, "accept", ".xlsx");
                builder.AddAttribute(3, "class", "text-sm text-gray-600 self-center");
                builder.CloseComponent();
                builder.CloseRegion();
            }

            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "flex items-center px-4 py-2 bg-blue-600 text-white rounded-md hover:bg-blue-700");
            // ShowCreateModal clears selectedVoucher first, so the modal always opens in create
            // mode from this button.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowCreateModal));
            builder.AddMarkupContent(27, "<i class=\"fas fa-plus w-4 h-4 mr-2\"></i> Tạo voucher ");
            builder.CloseElement();

            // Closes, in order, the button row, the flex header row, the centred container and the
            // header bar.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "max-w-7xl mx-auto px-4 sm:px-6 lg:px-8 py-8");

            // Stats cards
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "grid grid-cols-1 md:grid-cols-2 lg:grid-cols-4 gap-6 mb-8");
            // Stat values are fixed strings shown as they are; nothing here derives them from
            // vouchers.
            foreach (var stat in Stats)
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "bg-white rounded-lg shadow p-6");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "flex items-center");
                builder.OpenElement(37, "div");
                // Color and Icon hold CSS class names that are joined onto the fixed classes.
                builder.AddAttribute(38, "class", stat.Color + " rounded-lg p-3 mr-4");
                builder.OpenElement(39, "i");
                builder.AddAttribute(40, "class", stat.Icon + " w-6 h-6 text-white");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(42, "div");
                builder.OpenElement(43, "p");
                builder.AddAttribute(44, "class", "text-sm font-medium text-gray-600");
                builder.AddContent(45, stat.Label);
                builder.CloseElement();
                builder.OpenElement(47, "p");
                builder.AddAttribute(48, "class", "text-2xl font-bold text-gray-900");
                builder.AddContent(49, stat.Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "bg-white rounded-lg shadow mb-6");

            // Tabs, search and filter
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "p-6 border-b border-gray-200");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "flex flex-col lg:flex-row lg:items-center lg:justify-between space-y-4 lg:space-y-0");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "flex flex-wrap items-center space-x-1");
            // The foreach variable is fresh for each iteration, so each lambda keeps its own
            // tab.Key.
            foreach (var tab in Tabs)
            {
                builder.OpenElement(59, "button");
                // The tab whose Key equals activeTab gets the highlighted classes; all others get
                // the muted ones.
                builder.AddAttribute(60, "class", "px-3 py-1 rounded-md text-sm font-medium transition-colors "
                    + (activeTab == tab.Key ? "bg-blue-100 text-blue-700" : "text-gray-500 hover:text-gray-700"));
                builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetActiveTab(tab.Key)));
                builder.AddContent(62, tab.Label);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "flex items-center space-x-3");
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "relative");
            builder.AddMarkupContent(68, "<i class=\"fas fa-search absolute left-3 top-1/2 transform -translate-y-1/2 text-gray-400 w-4 h-4\"></i> ");
            builder.OpenElement(69, "input");
            builder.AddAttribute(70, "type", "text");
            builder.AddAttribute(71, "placeholder", "Tìm kiếm voucher...");
            builder.AddAttribute(72, "class", "pl-10 pr-4 py-2 border border-gray-300 rounded-md focus:outline-none focus:ring-2 focus:ring-blue-500 w-64");
            // BindConverter formats the current searchTerm so the box shows the state value after
            // each render.
            builder.AddAttribute(73, "value", BindConverter.FormatValue(searchTerm));
            // Each keystroke updates searchTerm and resets to page 1, so a narrower result set
            // never leaves the view on a page that no longer exists.
            builder.AddAttribute(74, "oninput", EventCallback.Factory.CreateBinder(this, value => { searchTerm = value; currentPage = 1; }, searchTerm));
            // Tells the renderer this oninput handler updates the value attribute, so re-rendering
            // does not overwrite what the user is typing.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(76, "button");
            builder.AddAttribute(77, "class", "flex items-center px-3 py-2 text-gray-600 border border-gray-300 rounded-md hover:bg-gray-50");
            builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowFilterModal));
            builder.AddMarkupContent(79, "<i class=\"fas fa-filter w-4 h-4 mr-2\"></i> Lọc ");
            builder.CloseElement();
            if (showFilter)
            {
                // Region again so the filter buttons can number from 0.
                builder.OpenRegion(80);
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "flex items-center space-x-1 border border-gray-300 rounded-md p-1");
                foreach (var type in DiscountTypes)
                {
                    builder.OpenElement(2, "button");
                    builder.AddAttribute(3, "class", "px-3 py-1 rounded-md text-sm font-medium "
                        + (discountFilter == type.Key ? "bg-blue-100 text-blue-700" : "text-gray-500 hover:text-gray-700"));
                    // Choosing a type also closes the panel and resets paging through
                    // SetDiscountFilter.
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDiscountFilter(type.Key)));
                    builder.AddContent(5, type.Label);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseRegion();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Voucher table
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "overflow-x-auto");
            builder.OpenElement(83, "table");
            builder.AddAttribute(84, "class", "w-full");
            // The header row is static and goes out as a single markup frame.
            builder.AddMarkupContent(85, "<thead class=\"bg-gray-50\"><tr>"
                + "<th class=\"px-6 py-3 text-left text-xs font-medium text-gray-500 uppercase tracking-wider\">Voucher</th>"
                + "<th class=\"px-6 py-3 text-left text-xs font-medium text-gray-500 uppercase tracking-wider\">Loại & Giá trị</th>"
                + "<th class=\"px-6 py-3 text-left text-xs font-medium text-gray-500 uppercase tracking-wider\">Điều kiện</th>"
                + "<th class=\"px-6 py-3 text-left text-xs font-medium text-gray-500 uppercase tracking-wider\">Sử dụng</th>"
                + "<th class=\"px-6 py-3 text-left text-xs font-medium text-gray-500 uppercase tracking-wider\">Thời hạn</th>"
                + "<th class=\"px-6 py-3 text-left text-xs font-medium text-gray-500 uppercase tracking-wider\">Trạng thái</th>"
                + "<th class=\"px-6 py-3 text-left text-xs font-medium text-gray-500 uppercase tracking-wider\">Hành động</th>"
                + "</tr></thead>");
            builder.OpenElement(86, "tbody");
            builder.AddAttribute(87, "class", "bg-white divide-y divide-gray-200");
            // Only the current page of matching vouchers is drawn, at most pageSize rows.
            foreach (var voucher in FilteredVouchers)
            {
                builder.OpenElement(88, "tr");
                builder.AddAttribute(89, "class", "hover:bg-gray-50");

                builder.OpenElement(90, "td");
                builder.AddAttribute(91, "class", "px-6 py-4 whitespace-nowrap");
                builder.OpenElement(92, "div");
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "text-sm font-medium text-gray-900");
                builder.AddContent(95, voucher.Id);
                builder.CloseElement();
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", "text-sm text-gray-500");
                builder.AddContent(99, voucher.Ten);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(101, "td");
                builder.AddAttribute(102, "class", "px-6 py-4 whitespace-nowrap");
                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "text-sm text-gray-900");
                // A voucher counts as percentage-based whenever PhanTramKhuyenMai has a value,
                // even if SoTienKhuyenMai is also set; otherwise the fixed amount is shown.
                if (voucher.PhanTramKhuyenMai.HasValue)
                {
                    builder.OpenElement(105, "span");
                    builder.AddContent(106, voucher.PhanTramKhuyenMai);
                    builder.AddContent(107, "%");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(108, "span");
                    // "N0" gives group separators and no decimals in the current culture, e.g.
                    // 50000 becomes "50,000" under en-US; if the amount is null only the currency
                    // sign remains.
                    builder.AddContent(109, voucher.SoTienKhuyenMai?.ToString("N0"));
                    builder.AddMarkupContent(110, "đ");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.OpenElement(112, "div");
                builder.AddAttribute(113, "class", "text-sm text-gray-500");
                // Uses the same HasValue test as the filter, so the label always agrees with the
                // "percentage"/"fixed" filter.
                builder.AddContent(114, voucher.PhanTramKhuyenMai.HasValue ? "Phần trăm" : "Cố định");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(116, "td");
                builder.AddAttribute(117, "class", "px-6 py-4 whitespace-nowrap");
                builder.OpenElement(118, "div");
                builder.AddAttribute(119, "class", "text-sm text-gray-900");
                builder.AddMarkupContent(120, "Tối thiểu: ");
                // A null minimum renders empty, leaving only the prefix text and currency sign.
                builder.AddContent(121, voucher.SoTienToiThieu?.ToString("N0"));
                builder.AddMarkupContent(122, "đ");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(124, "td");
                builder.AddAttribute(125, "class", "px-6 py-4 whitespace-nowrap");
                builder.OpenElement(126, "div");
                builder.AddAttribute(127, "class", "text-sm text-gray-900");
                // Used count comes from GetUsedCount and the total from Soluong, e.g. VOU001 shows
                // "234/1000".
                builder.AddContent(128, GetUsedCount(voucher));
                builder.AddContent(129, "/");
                builder.AddContent(130, voucher.Soluong);
                builder.CloseElement();
                builder.OpenElement(132, "div");
                builder.AddAttribute(133, "class", "w-full bg-gray-200 rounded-full h-2 mt-1");
                builder.OpenElement(134, "div");
                builder.AddAttribute(135, "class", "bg-blue-600 h-2 rounded-full");
                // The bar width is the usage percentage, e.g. 234 of 1000 gives 23.4%.
                builder.AddAttribute(136, "style", $"width: {GetUsagePercentage(voucher)}%");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(138, "td");
                builder.AddAttribute(139, "class", "px-6 py-4 whitespace-nowrap");
                builder.OpenElement(140, "div");
                builder.AddAttribute(141, "class", "text-sm text-gray-900");
                // Start and end dates show as day/month/year; a null date renders as an empty
                // line.
                builder.AddContent(142, voucher.NgayBatDau?.ToString("dd/MM/yyyy"));
                builder.CloseElement();
                builder.OpenElement(144, "div");
                builder.AddAttribute(145, "class", "text-sm text-gray-500");
                builder.AddContent(146, voucher.NgayKetThuc?.ToString("dd/MM/yyyy"));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(148, "td");
                builder.AddAttribute(149, "class", "px-6 py-4 whitespace-nowrap");
                builder.OpenElement(150, "span");
                // Class and text both come from GetVoucherStatus, so the badge colour and label
                // always agree.
                builder.AddAttribute(151, "class", "inline-flex px-2 py-1 text-xs font-semibold rounded-full " + GetStatusClass(voucher));
                builder.AddContent(152, GetStatusText(voucher));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(154, "td");
                builder.AddAttribute(155, "class", "px-6 py-4 whitespace-nowrap");
                builder.OpenElement(156, "div");
                builder.AddAttribute(157, "class", "flex items-center space-x-2");

                builder.OpenElement(158, "button");
                builder.AddAttribute(159, "class", "text-blue-600 hover:text-blue-900");
                // Each row's lambdas capture that row's voucher object, so handlers act on that
                // exact instance.
                builder.AddAttribute(160, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewVoucher(voucher)));
                builder.AddMarkupContent(161, "<i class=\"fas fa-eye w-4 h-4\"></i>");
                builder.CloseElement();

                builder.OpenElement(163, "button");
                builder.AddAttribute(164, "class", "text-green-600 hover:text-green-900");
                builder.AddAttribute(165, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditVoucher(voucher)));
                builder.AddMarkupContent(166, "<i class=\"fas fa-edit w-4 h-4\"></i>");
                builder.CloseElement();

                builder.OpenElement(168, "button");
                builder.AddAttribute(169, "class", "text-gray-600 hover:text-gray-900");
                builder.AddAttribute(170, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyVoucher(voucher)));
                builder.AddMarkupContent(171, "<i class=\"fas fa-copy w-4 h-4\"></i>");
                builder.CloseElement();

                builder.OpenElement(173, "button");
                builder.AddAttribute(174, "class", "text-red-600 hover:text-red-900");
                builder.AddAttribute(175, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteVoucher(voucher)));
                builder.AddMarkupContent(176, "<i class=\"fas fa-trash w-4 h-4\"></i>");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Pagination
            builder.OpenElement(178, "div");
            builder.AddAttribute(179, "class", "px-6 py-4 border-t border-gray-200");
            builder.OpenElement(180, "div");
            builder.AddAttribute(181, "class", "flex items-center justify-between");
            builder.OpenElement(182, "div");
            builder.AddAttribute(183, "class", "text-sm text-gray-700");
            builder.AddMarkupContent(184, "Hiển thị ");
            builder.OpenElement(185, "span");
            builder.AddAttribute(186, "class", "font-medium");
            // First row number on the page, e.g. page 2 with pageSize 10 starts at 11.
            builder.AddContent(187, (currentPage - 1) * pageSize + 1);
            builder.CloseElement();
            builder.AddMarkupContent(188, " đến ");
            builder.OpenElement(189, "span");
            builder.AddAttribute(190, "class", "font-medium");
            // Last row number is capped by the match count, e.g. page 2 with 13 matches shows "11
            // to 13" rather than 20.
            builder.AddContent(191, Math.Min(currentPage * pageSize, MatchingVouchers.Count()));
            builder.CloseElement();
            builder.AddMarkupContent(192, " trong tổng số ");
            builder.OpenElement(193, "span");
            builder.AddAttribute(194, "class", "font-medium");
            builder.AddContent(195, MatchingVouchers.Count());
            builder.CloseElement();
            builder.AddMarkupContent(196, " voucher");
            builder.CloseElement();

            builder.OpenElement(198, "div");
            builder.AddAttribute(199, "class", "flex items-center space-x-2");
            builder.OpenElement(200, "button");
            builder.AddAttribute(201, "class", "px-3 py-1 text-sm text-gray-500 border border-gray-300 rounded hover:bg-gray-50");
            builder.AddAttribute(202, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
            // A true value renders the disabled attribute; false leaves it out entirely.
            builder.AddAttribute(203, "disabled", currentPage == 1);
            builder.AddMarkupContent(204, "Trước");
            builder.CloseElement();
            // One button per page, from 1 up to totalPages.
            for (int i = 1; i <= totalPages; i++)
            {
                // The loop variable i is shared by all iterations, so without this copy every
                // button would capture its final value, totalPages + 1.
                int pageNum = i;
                builder.OpenElement(205, "button");
                builder.AddAttribute(206, "class", "px-3 py-1 text-sm "
                    + (currentPage == pageNum ? "bg-blue-600 text-white" : "text-gray-500 border border-gray-300 hover:bg-gray-50")
                    + " rounded");
                builder.AddAttribute(207, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(pageNum)));
                builder.AddContent(208, pageNum);
                builder.CloseElement();
            }
            builder.OpenElement(209, "button");
            builder.AddAttribute(210, "class", "px-3 py-1 text-sm text-gray-500 border border-gray-300 rounded hover:bg-gray-50");
            builder.AddAttribute(211, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            // Disables "next" on the last page; NextPage also checks the bound itself.
            builder.AddAttribute(212, "disabled", currentPage == totalPages);
            builder.AddMarkupContent(213, "Sau");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // The modal exists in the tree only while showCreateModal is true, so it is created
            // fresh each time it opens.
            if (showCreateModal)
            {
                builder.OpenComponent<ThemSuaGiamGia>(214);
                // Voucher is null in create mode and the row being edited in edit mode; IsEdit is
                // derived from the same field.
                builder.AddComponentParameter(215, "Voucher", selectedVoucher);
                builder.AddComponentParameter(216, "OnClose", EventCallback.Factory.Create(this, CloseCreateModal));
                // OnSave hands the edited or new voucher to SaveVoucher, which adds or replaces it
                // and closes the modal.
                builder.AddComponentParameter(217, "OnSave", EventCallback.Factory.Create<API.Models.GiamGia>(this, SaveVoucher));
                builder.AddComponentParameter(218, "IsEdit", selectedVoucher != null);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Re-evaluated on every access because it is a lazy query, so each Count() during a render
        /// runs the filter again. A voucher matches when all three tests pass: search text in Id or
        /// Ten (ignoring case), tab equal to its status unless "all", and type equal to its
        /// percentage/fixed kind unless "all". For example, "vou" matches all three seed vouchers.
        /// </summary>
        private IEnumerable<API.Models.GiamGia> MatchingVouchers =>
            vouchers.Where(v =>
                (string.IsNullOrEmpty(searchTerm) ||
                 v.Id.Contains(searchTerm, StringComparison.OrdinalIgnoreCase) ||
                 v.Ten.Contains(searchTerm, StringComparison.OrdinalIgnoreCase)) &&
                (activeTab == "all" || GetVoucherStatus(v) == activeTab) &&
                (discountFilter == "all" || (v.PhanTramKhuyenMai.HasValue ? "percentage" : "fixed") == discountFilter)
            );

        private IEnumerable<API.Models.GiamGia> FilteredVouchers
        {
            get
            {
                // Skips the earlier pages and takes one page, e.g. page 2 skips 10 and takes up to
                // 10.
                return MatchingVouchers.Skip((currentPage - 1) * pageSize).Take(pageSize);
            }
        }

        /// <summary>
        /// Rounds up so a partial last page counts, e.g. 11 matches with pageSize 10 gives
        /// Ceiling(1.1) = 2 pages; the double cast stops integer division from dropping the
        /// remainder.
        /// </summary>
        private int totalPages => (int)Math.Ceiling((double)MatchingVouchers.Count() / pageSize);

        /// <summary>
        /// Resets to page 1 because the new tab may have fewer pages than the current page number.
        /// </summary>
        private void SetActiveTab(string tab)
        {
            activeTab = tab;
            currentPage = 1;
        }

        /// <summary>
        /// Clearing the selection first makes the modal open with no voucher and IsEdit false.
        /// </summary>
        private void ShowCreateModal()
        {
            selectedVoucher = null;
            showCreateModal = true;
        }

        /// <summary>
        /// Clears both flags so the next opening starts from whatever state ShowCreateModal or
        /// EditVoucher sets.
        /// </summary>
        private void CloseCreateModal()
        {
            showCreateModal = false;
            selectedVoucher = null;
        }

        /// <summary>
        /// Adds when no voucher is selected and otherwise replaces the selected entry in place. The
        /// test has to run before CloseCreateModal, which sets selectedVoucher back to null. If the
        /// selected voucher is no longer in the list, IndexOf returns -1 and nothing is replaced.
        /// </summary>
        private void SaveVoucher(API.Models.GiamGia voucher)
        {
            if (selectedVoucher == null)
            {
                // Thêm mới
                vouchers.Add(voucher);
            }
            else
            {
                // Cập nhật
                var index = vouchers.IndexOf(selectedVoucher);
                if (index >= 0)
                {
                    vouchers[index] = voucher;
                }
            }

            CloseCreateModal();
            StateHasChanged();
        }

        /// <summary>
        /// Keeps the row's own object as selectedVoucher so SaveVoucher can find its position by
        /// IndexOf later.
        /// </summary>
        private void EditVoucher(API.Models.GiamGia voucher)
        {
            selectedVoucher = voucher;
            showCreateModal = true;
        }

        /// <summary>
        /// Builds label/value pairs and shows them in a SweetAlert2 dialog. Values are HTML-encoded
        /// because the html option parses markup, so text in Ten or MoTa is displayed literally,
        /// not rendered. Only the fixed labels and bold tags stay as markup.
        /// </summary>
        private async Task ViewVoucher(API.Models.GiamGia voucher)
        {
            var details = new[]
            {
                ("Mã", voucher.Id),
                ("Tên", voucher.Ten),
                ("Loại & giá trị", voucher.PhanTramKhuyenMai.HasValue
                    ? $"Phần trăm, {voucher.PhanTramKhuyenMai}%"
                    : $"Cố định, {voucher.SoTienKhuyenMai?.ToString("N0")}đ"),
                ("Đơn tối thiểu", $"{voucher.SoTienToiThieu?.ToString("N0")}đ"),
                ("Số lượng", $"{voucher.Soluong}"),
                ("Thời hạn", $"{voucher.NgayBatDau?.ToString("dd/MM/yyyy")} - {voucher.NgayKetThuc?.ToString("dd/MM/yyyy")}"),
                ("Trạng thái", GetStatusText(voucher)),
                ("Mô tả", voucher.MoTa)
            };
            // The anonymous object is serialized to JSON as the options argument of Swal.fire.
            await JSRuntime.InvokeVoidAsync("Swal.fire", new
            {
                title = "Chi tiết voucher",
                html = string.Join("<br>", details.Select(d => $"<b>{d.Item1}:</b> {WebUtility.HtmlEncode(d.Item2)}")),
                confirmButtonText = "OK"
            });
        }

        /// <summary>
        /// Adds a copy with "COPY_" before the Id and TrangThai false, so it lands under the draft
        /// tab; its start date is the current time and the other values come from the source.
        /// </summary>
        private void CopyVoucher(API.Models.GiamGia voucher)
        {
            var newVoucher = new API.Models.GiamGia
            {
                Id = $"COPY_{voucher.Id}",
                Ten = $"Copy of {voucher.Ten}",
                PhanTramKhuyenMai = voucher.PhanTramKhuyenMai,
                SoTienKhuyenMai = voucher.SoTienKhuyenMai,
                SoTienToiThieu = voucher.SoTienToiThieu,
                Soluong = voucher.Soluong,
                NgayBatDau = DateTime.Now,
                NgayKetThuc = voucher.NgayKetThuc,
                TrangThai = false
            };

            vouchers.Add(newVoucher);
            StateHasChanged();
        }

        /// <summary>
        /// After removal the page is clamped into range. For example, with 11 vouchers on page 2,
        /// deleting one leaves 10 and totalPages 1, so the page becomes 1. With no vouchers left,
        /// totalPages is 0, and the outer Max keeps the page at 1.
        /// </summary>
        private void DeleteVoucher(API.Models.GiamGia voucher)
        {
            vouchers.Remove(voucher);
            currentPage = Math.Max(1, Math.Min(currentPage, totalPages));
            StateHasChanged();
        }

        /// <summary>
        /// MiniExcel writes the list's public properties as columns into memory. ToArray copies the
        /// bytes before the stream is disposed at method end, and they go to the JS function
        /// downloadFile together with the file name.
        /// </summary>
        private async Task ExportToExcel()
        {
            using var stream = new MemoryStream();
            MiniExcel.SaveAs(stream, vouchers);
            await JSRuntime.InvokeVoidAsync("downloadFile", "vouchers.xlsx", stream.ToArray());
        }

        /// <summary>
        /// Only reveals the picker; reading happens in ImportFile once a file is chosen.
        /// </summary>
        private void ImportFromExcel()
        {
            showImport = true;
        }

        /// <summary>
        /// Appends the rows of an uploaded .xlsx file to the list, or shows a warning dialog if any
        /// step throws.
        /// </summary>
        private async Task ImportFile(InputFileChangeEventArgs e)
        {
            try
            {
                using var stream = new MemoryStream();
                // Caps the upload at 10 * 1024 * 1024 = 10,485,760 bytes; a larger file throws and
                // is reported by the catch. The browser stream is copied into memory first because
                // it only supports asynchronous reads.
                await e.File.OpenReadStream(10 * 1024 * 1024).CopyToAsync(stream);
                // CopyToAsync leaves the position at the end; without rewinding, MiniExcel would
                // start reading past the data.
                stream.Position = 0;
                // ToList parses every row before AddRange runs, so a bad row throws before
                // anything is added and the list is unchanged.
                vouchers.AddRange(MiniExcel.Query<API.Models.GiamGia>(stream, excelType: ExcelType.XLSX).ToList());
                showImport = false;
            }
            catch (Exception)
            {
                // Every failure, size, read or parse, gets the same warning, and showImport stays
                // true so another file can be chosen.
                await JSRuntime.InvokeVoidAsync("Swal.fire", new
                {
                    icon = "warning",
                    title = "Nhập thất bại!",
                    text = "Không đọc được file Excel.",
                    confirmButtonText = "OK"
                });
            }
        }

        /// <summary>
        /// Only opens the type buttons; the current filter is kept.
        /// </summary>
        private void ShowFilterModal()
        {
            showFilter = true;
        }

        /// <summary>
        /// Picking a type applies it, goes back to page 1 and hides the panel again.
        /// </summary>
        private void SetDiscountFilter(string type)
        {
            discountFilter = type;
            currentPage = 1;
            showFilter = false;
        }

        /// <summary>
        /// TrangThai false wins over dates, so an inactive voucher is "draft" even after it ends. A
        /// null NgayKetThuc makes the lifted comparison false, so such a voucher counts as
        /// "active".
        /// </summary>
        private string GetVoucherStatus(API.Models.GiamGia voucher)
        {
            if (!voucher.TrangThai) return "draft";
            if (voucher.NgayKetThuc < DateTime.Now) return "expired";
            return "active";
        }

        /// <summary>
        /// Maps status to badge colours; the default arm matches draft styling.
        /// </summary>
        private string GetStatusClass(API.Models.GiamGia voucher)
        {
            var status = GetVoucherStatus(voucher);
            return status switch
            {
                "active" => "bg-green-100 text-green-800",
                "expired" => "bg-red-100 text-red-800",
                "draft" => "bg-gray-100 text-gray-800",
                _ => "bg-gray-100 text-gray-800"
            };
        }

        /// <summary>
        /// Same mapping as GetStatusClass but to display text; the default arm covers any status
        /// outside the three known ones.
        /// </summary>
        private string GetStatusText(API.Models.GiamGia voucher)
        {
            var status = GetVoucherStatus(voucher);
            return status switch
            {
                "active" => "Hoạt động",
                "expired" => "Hết hạn",
                "draft" => "Nháp",
                _ => "Không xác định"
            };
        }

        /// <summary>
        /// Returns a fixed used count for the three seed Ids and 0 for any other Id, including
        /// copies and imported vouchers.
        /// </summary>
        private int GetUsedCount(API.Models.GiamGia voucher)
        {
            return voucher.Id switch
            {
                "VOU001" => 234,
                "VOU002" => 123,
                "VOU003" => 45,
                _ => 0
            };
        }

        /// <summary>
        /// Returns 0 when Soluong is null or 0 to avoid dividing by zero; otherwise used divided by
        /// total as a percentage, e.g. 45 of 200 gives 22.5.
        /// </summary>
        private double GetUsagePercentage(API.Models.GiamGia voucher)
        {
            if (voucher.Soluong == null || voucher.Soluong == 0) return 0;
            var used = GetUsedCount(voucher);
            return (double)used / voucher.Soluong.Value * 100;
        }

        /// <summary>
        /// Stays on page 1 if already there, matching the disabled state of the button.
        /// </summary>
        private void PreviousPage()
        {
            if (currentPage > 1)
                currentPage--;
        }

        /// <summary>
        /// Stops at totalPages; with no matches totalPages is 0, so the page does not move.
        /// </summary>
        private void NextPage()
        {
            if (currentPage < totalPages)
                currentPage++;
        }

        /// <summary>
        /// Takes the page number from the button loop, which only produces values from 1 to
        /// totalPages.
        /// </summary>
        private void GoToPage(int page)
        {
            currentPage = page;
        }

        // Helper classes
        public class StatCard
        {
            /// <summary>
            /// Text shown under the card's big number.
            /// </summary>
            public string Label { get; set; } = string.Empty;
            public string Value { get; set; } = string.Empty;
            public string Icon { get; set; } = string.Empty;
            /// <summary>
            /// A CSS class name that colours the icon box.
            /// </summary>
            public string Color { get; set; } = string.Empty;
        }

        public class TabItem
        {
            /// <summary>
            /// Value stored in activeTab or discountFilter when the button is clicked, and compared
            /// by the filter.
            /// </summary>
            public string Key { get; set; } = string.Empty;
            public string Label { get; set; } = string.Empty;
        }
    }
}
