using Admin.Components.Pages.GiamGia;
using AngleSharp.Dom;

public class VoucherPageTests : BunitContext
{
    private readonly IRenderedComponent<QuanLyGiamGia> page;

    public VoucherPageTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        page = Render<QuanLyGiamGia>();
    }

    private string[] Codes() => page.FindAll("tbody tr").Select(r => r.QuerySelector("td div div")!.TextContent).ToArray();

    private IElement Row(string code) => page.FindAll("tbody tr").Single(r => r.QuerySelector("td div div")!.TextContent == code);

    private void ClickAction(string code, string icon) => Row(code).QuerySelector($"i.{icon}")!.ParentElement!.Click();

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
    public void Search_MatchesCodeOrName()
    {
        page.Find("input[placeholder='Tìm kiếm voucher...']").Input("flash");
        Assert.Equal(new[] { "VOU003" }, Codes());
        page.Find("input[placeholder='Tìm kiếm voucher...']").Input("vou002");
        Assert.Equal(new[] { "VOU002" }, Codes());
    }

    [Fact]
    public void Pages_ShowTenVouchersEach()
    {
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
        page.Find("form").Submit();
        Assert.Contains("Mã voucher là bắt buộc", page.Markup);

        page.Find("input[placeholder='VD: SUMMER2024']").Change("TET2027");
        page.Find("input[placeholder='Tên hiển thị']").Change("Khuyến mãi Tết");
        page.Find("input[placeholder='20']").Change("15");
        page.Find("form").Submit();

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
        Assert.True(code.HasAttribute("disabled"));

        page.Find("input[placeholder='Tên hiển thị']").Change("Voucher đã sửa");
        page.Find("form").Submit();

        Assert.Equal(new[] { "VOU001", "VOU002", "VOU003" }, Codes());
        Assert.Contains("Voucher đã sửa", Row("VOU002").TextContent);
    }

    [Fact]
    public void Copy_AddsADraftCopy()
    {
        ClickAction("VOU002", "fa-copy");
        Assert.Contains("Copy of Voucher người dùng mới", Row("COPY_VOU002").TextContent);
        Assert.Contains("Nháp", Row("COPY_VOU002").TextContent);
    }

    [Fact]
    public void Delete_RemovesTheVoucher()
    {
        ClickAction("VOU001", "fa-trash");
        Assert.Equal(new[] { "VOU002", "VOU003" }, Codes());
    }
}
