/*
 * Tests the QuanLyGiamGia page on its own with bUnit; no services are registered, and each test
 * starts from the three vouchers the page shows first, VOU001 to VOU003. Rows are identified by
 * the code in the first cell's nested div, row actions by their Font Awesome icon class, and
 * buttons by their trimmed text. Loose JS interop records Swal.fire popups and the downloadFile
 * call, so the popup text and the exported bytes can be checked, and MiniExcel reads the export
 * back for comparison and re-import.
 */
using Admin.Components.Pages.GiamGia;
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components.Forms;
using MiniExcelLibs;

public class VoucherPageTests : BunitContext
{
    /// <summary>
    /// Rendered in the constructor, so each test gets a fresh page with the starting vouchers.
    /// </summary>
    private readonly IRenderedComponent<QuanLyGiamGia> page;

    public VoucherPageTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        page = Render<QuanLyGiamGia>();
    }

    /// <summary>
    /// Codes come back in the order shown, for the current page, tab, filter and search only.
    /// </summary>
    private string[] Codes() => page.FindAll("tbody tr").Select(r => r.QuerySelector("td div div")!.TextContent).ToArray();

    /// <summary>
    /// Single throws if the code is on zero visible rows or on several, so callers need it to be
    /// unique on screen.
    /// </summary>
    private IElement Row(string code) => page.FindAll("tbody tr").Single(r => r.QuerySelector("td div div")!.TextContent == code);

    /// <summary>
    /// An icon name such as "fa-copy" becomes the selector i.fa-copy, and the click goes to the
    /// icon's parent element.
    /// </summary>
    private void ClickAction(string code, string icon) => Row(code).QuerySelector($"i.{icon}")!.ParentElement!.Click();

    /// <summary>
    /// Takes the first button in document order whose trimmed text matches exactly.
    /// </summary>
    private void ClickButton(string text) => page.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

    [Fact]
    public void Browse_ShowsValueTypeUsageAndStatusOfEachVoucher()
    {
        Assert.Equal(new[] { "VOU001", "VOU002", "VOU003" }, Codes());
        Assert.Contains("20%", Row("VOU001").TextContent);
        Assert.Contains("234/1000", Row("VOU001").TextContent);
        Assert.Contains("Cố định", Row("VOU002").TextContent);
        Assert.Contains("Hết hạn", Row("VOU002").TextContent);
        Assert.Contains("Nháp", Row("VOU003").TextContent);
        // Exactly four .shadow children of the .grid element are expected.
        Assert.Equal(4, page.FindAll(".grid > .shadow").Count);
    }

    [Fact]
    public void Tabs_ShowOnlyVouchersOfThatStatus()
    {
        ClickButton("Nháp");
        Assert.Equal(new[] { "VOU003" }, Codes());
        ClickButton("Hết hạn");
        Assert.Equal(new[] { "VOU001", "VOU002" }, Codes());
        ClickButton("Hoạt động");
        Assert.Empty(Codes());
    }

    [Fact]
    public void Search_MatchesCodeOrNameFromAnyPage()
    {
        // Eight copies give 11 vouchers, so the search starts from page 2, which holds one row;
        // finding VOU003 there shows the search covers all pages.
        for (int i = 0; i < 8; i++) ClickAction("VOU001", "fa-copy");
        ClickButton("Sau");
        page.Find("input[placeholder='Tìm kiếm voucher...']").Input("flash");
        Assert.Equal(new[] { "VOU003" }, Codes());
        // Lower-case "vou002" still matches the VOU002 code, and none of the copies of VOU001
        // match.
        page.Find("input[placeholder='Tìm kiếm voucher...']").Input("vou002");
        Assert.Equal(new[] { "VOU002" }, Codes());
    }

    [Fact]
    public void Pages_ShowTenVouchersEach()
    {
        // 3 + 8 = 11 vouchers: 10 on page 1 and 1 on page 2, reached both through "Sau" and
        // "Trước" and through the numbered "2" button.
        for (int i = 0; i < 8; i++) ClickAction("VOU001", "fa-copy");
        Assert.Equal(10, Codes().Length);
        ClickButton("Sau");
        Assert.Single(Codes());
        ClickButton("Trước");
        Assert.Equal(10, Codes().Length);
        ClickButton("2");
        Assert.Single(Codes());
    }

    [Fact]
    public void Create_RefusesAnEmptyCodeThenAddsTheVoucher()
    {
        ClickButton("Tạo voucher");
        // Submitting an empty code shows the required message and keeps the modal open.
        page.Find("form").Submit();
        Assert.Contains("Mã voucher là bắt buộc", page.Markup);

        page.Find("input[placeholder='VD: SUMMER2024']").Change("TET2027");
        page.Find("input[placeholder='Tên hiển thị']").Change("Khuyến mãi Tết");
        // The field with placeholder "20" takes the percentage, so 15 is expected to show as
        // "15%".
        page.Find("input[placeholder='20']").Change("15");
        page.Find("form").Submit();

        // No form means the modal closed after a valid submit.
        Assert.Empty(page.FindAll("form"));
        Assert.Contains("15%", Row("TET2027").TextContent);
        Assert.Contains("Hoạt động", Row("TET2027").TextContent);
    }

    [Fact]
    public void Edit_FillsTheModalLocksTheCodeAndReplacesTheVoucher()
    {
        ClickAction("VOU002", "fa-edit");
        var code = page.Find("input[placeholder='VD: SUMMER2024']");
        Assert.Equal("VOU002", code.GetAttribute("value"));
        // In edit mode the code input is disabled, so the code cannot change.
        Assert.True(code.HasAttribute("disabled"));

        page.Find("input[placeholder='Tên hiển thị']").Change("Voucher đã sửa");
        page.Find("form").Submit();

        // The order is unchanged and no row is added, so editing replaced the voucher in place.
        Assert.Equal(new[] { "VOU001", "VOU002", "VOU003" }, Codes());
        Assert.Contains("Voucher đã sửa", Row("VOU002").TextContent);

        ClickAction("VOU001", "fa-copy");
        ClickAction("VOU001", "fa-copy");
        // After two copies of VOU001, rows 3 and 4 are both copies with the same code; editing row
        // 4 must change that row only.
        page.FindAll("tbody tr")[4].QuerySelector("i.fa-edit")!.ParentElement!.Click();
        page.Find("input[placeholder='Tên hiển thị']").Change("Bản sao đã sửa");
        page.Find("form").Submit();
        // Row 3 keeps its "Copy of" name, so the edit went to the clicked row, not to the first
        // row with that code.
        Assert.Contains("Copy of", page.FindAll("tbody tr")[3].TextContent);
        Assert.Contains("Bản sao đã sửa", page.FindAll("tbody tr")[4].TextContent);
    }

    [Fact]
    public void Copy_AddsADraftCopy()
    {
        ClickAction("VOU002", "fa-copy");
        // A copy gets the code prefix "COPY_", the name prefix "Copy of " and the Nháp status.
        Assert.Contains("Copy of Voucher người dùng mới", Row("COPY_VOU002").TextContent);
        Assert.Contains("Nháp", Row("COPY_VOU002").TextContent);
    }

    [Fact]
    public void Delete_RemovesTheVoucher()
    {
        ClickAction("VOU001", "fa-trash");
        Assert.Equal(new[] { "VOU002", "VOU003" }, Codes());

        // 2 + 9 = 11 vouchers leave one copy alone on page 2, so deleting it empties that page.
        for (int i = 0; i < 9; i++) ClickAction("VOU002", "fa-copy");
        ClickButton("Sau");
        ClickAction("COPY_VOU002", "fa-trash");
        // Ten codes shown, rather than an empty page 2, means the view moved back to a page that
        // has rows.
        Assert.Equal(10, Codes().Length);
    }

    private byte[] ExportedFile()
    {
        ClickButton("Xuất Excel");
        // Single fails if the export ran more than once, so each test calls ExportedFile at most
        // once; the bytes are the second argument.
        var download = JSInterop.Invocations.Single(i => i.Identifier == "downloadFile");
        Assert.Equal("vouchers.xlsx", download.Arguments[0]);
        return (byte[])download.Arguments[1]!;
    }

    [Fact]
    public void View_ShowsTheVoucherDetailsInAPopup()
    {
        ClickAction("VOU002", "fa-eye");
        // The popup text is HTML-decoded before matching, so encoded characters compare as plain
        // text.
        var popup = System.Net.WebUtility.HtmlDecode(JSInterop.Invocations.Single(i => i.Identifier == "Swal.fire").Arguments[0]!.ToString());
        Assert.Contains("VOU002", popup);
        Assert.Contains("Voucher người dùng mới", popup);
        Assert.Contains("Cố định", popup);
        Assert.Contains("01/07/2024 - 31/12/2024", popup);
        Assert.Contains("Hết hạn", popup);
    }

    [Fact]
    public void Export_HandsTheBrowserAnXlsxOfTheVouchers()
    {
        // MiniExcel maps the header row to GiamGia properties, and the voucher codes land in Id.
        var rows = MiniExcel.Query<API.Models.GiamGia>(new MemoryStream(ExportedFile())).ToList();
        Assert.Equal(new[] { "VOU001", "VOU002", "VOU003" }, rows.Select(r => r.Id));
        Assert.Equal(20, rows[0].PhanTramKhuyenMai);
        Assert.Equal(50000, rows[1].SoTienKhuyenMai);
    }

    [Fact]
    public void Import_AddsTheRowsOfAnExportedFileAndWarnsOnAFileThatIsNoSpreadsheet()
    {
        var file = ExportedFile();
        // VOU001 is deleted after exporting, so the file still holds all three vouchers.
        ClickAction("VOU001", "fa-trash");
        ClickButton("Nhập Excel");
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(file, "vouchers.xlsx"));
        // Imported rows are appended after the existing VOU002 and VOU003, and duplicate codes are
        // kept. WaitForAssertion allows for the upload finishing asynchronously.
        page.WaitForAssertion(() => Assert.Equal(new[] { "VOU002", "VOU003", "VOU001", "VOU002", "VOU003" }, Codes()));
        Assert.Contains("20%", Row("VOU001").TextContent);

        ClickButton("Nhập Excel");
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("VOU009,Không phải Excel", "vouchers.csv"));
        // Plain text named .csv is not a spreadsheet; the warning must be the last JS call of any
        // kind.
        page.WaitForAssertion(() => Assert.Contains("Không đọc được file Excel.", JSInterop.Invocations.Last().Arguments[0]!.ToString()));
        // The failed import adds nothing, so the five rows remain.
        Assert.Equal(5, Codes().Length);
    }

    [Fact]
    public void Filter_NarrowsTheRowsToOneDiscountType()
    {
        ClickButton("Lọc");
        ClickButton("Cố định");
        Assert.Equal(new[] { "VOU002" }, Codes());
        // After a choice the filter options close, so the "Phần trăm" button is gone until "Lọc"
        // is clicked again.
        Assert.DoesNotContain(page.FindAll("button"), b => b.TextContent.Trim() == "Phần trăm");

        ClickButton("Lọc");
        ClickButton("Phần trăm");
        Assert.Equal(new[] { "VOU001", "VOU003" }, Codes());
    }
}
