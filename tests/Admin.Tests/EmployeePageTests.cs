/*
 * Tests the QuanLyNhanVien page and its modals with bUnit. The page gets a real ApiService whose
 * HttpClient is served in memory by the ApiServer program through WebApplicationFactory. A
 * CallRecorder in that client's handler chain logs each request as "METHOD /path" and blocks until
 * the answer is buffered, so a click's API work is finished when the click returns. xUnit builds a
 * new instance per test, so every test gets its own factory and the server's lists start empty.
 * Loose JS interop records Swal.fire calls, and their text is used to check the page's messages.
 */
extern alias ApiServer;
using Admin.Components.Pages.QuanLyNhanVien;
using Admin.Service;
using Admin.Service.IService;
using API.Models;
using API.Models.DTO;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

// The employees page and its modals, through the real ApiService against the API stand-in.
public class EmployeePageTests : BunitContext
{
    /// <summary>
    /// The alias ApiServer selects that assembly's Program as the host entry point; Dispose tears
    /// the host down.
    /// </summary>
    private readonly WebApplicationFactory<ApiServer::Program> api = new WebApplicationFactory<ApiServer::Program>();
    /// <summary>
    /// Shared by the HTTP handler, which fills it, and the assertions, which read it.
    /// </summary>
    private readonly CallRecorder calls = new CallRecorder();
    private readonly ApiService apiService;

    public EmployeePageTests()
    {
        // Loose mode answers unplanned calls such as Swal.fire with defaults instead of throwing,
        // while still recording them in JSInterop.Invocations.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Passing calls to CreateDefaultClient puts it in the handler chain, so every request from
        // apiService, including the tests' own, is logged.
        apiService = new ApiService(api.CreateDefaultClient(calls));
        // The page and the test helpers share this one instance, so setup and read-back requests
        // also land in calls.Made.
        Services.AddSingleton<IApiService>(apiService);
        // AddAutoMapper with a type scans that type's assembly for mapping profiles.
        Services.AddAutoMapper(cfg => { }, typeof(MappingProfile));
    }

    protected override void Dispose(bool disposing)
    {
        api.Dispose();
        base.Dispose(disposing);
    }

    private IRenderedComponent<QuanLyNhanVien> RenderPage()
    {
        // The first render's loading requests, and any seeding done before it, are cleared so that
        // calls.Made holds only what the test's clicks cause.
        var page = Render<QuanLyNhanVien>();
        calls.Made.Clear();
        return page;
    }

    /// <summary>
    /// The GET is itself recorded, so the tests call this only after asserting on calls.Made.
    /// </summary>
    private Task<List<NhanVienDTO>> StoredNhanViens() => apiService.GetAsync<List<NhanVienDTO>>("NhanVien");

    /// <summary>
    /// The options are anonymous objects, whose ToString lists each property value, so the message
    /// text can be found with Contains.
    /// </summary>
    private string LastMessage() => JSInterop.Invocations.Last(i => i.Identifier == "Swal.fire").Arguments[0]!.ToString()!;

    private static void FillEmployee(IRenderedComponent<QuanLyNhanVien> page, string ho, string ten, DateTime ngaySinh)
    {
        page.Find("input[placeholder='Nhập họ']").Change(ho);
        page.Find("input[placeholder='Nhập tên']").Change(ten);
        page.Find("input[placeholder='Nhập số điện thoại']").Change("0901234567");
        page.Find("input[placeholder='Nhập email']").Change("an@shop.vn");
        // The date goes in as yyyy-MM-dd, the value format of an HTML date input.
        page.Find("input[type=date]").Change(ngaySinh.ToString("yyyy-MM-dd"));
    }

    [Fact]
    public async Task Add_StoresNguoiDungThenNhanVienAndListsThem()
    {
        var page = RenderPage();
        page.FindAll("button").First(b => b.TextContent.Contains("Thêm nhân viên")).Click();
        FillEmployee(page, "Nguyễn", "Văn An", new DateTime(1995, 3, 20));
        page.Find("form").Submit();

        Assert.Contains("Nguyễn Văn An", page.Find("tbody").TextContent);
        Assert.Contains("Thêm nhân viên thành công.", LastMessage());
        // The NguoiDung must be posted first, because the NhanVien then stores its new Id; the
        // list reload comes last.
        Assert.Equal(new[] { "POST /NguoiDung", "POST /NhanVien", "GET /NhanVien" }, calls.Made);
        var stored = Assert.Single(await StoredNhanViens());
        // A non-empty link shows that the page passed the Id returned by the first POST into the
        // second.
        Assert.NotEqual(Guid.Empty, stored.NguoiDungId);
        Assert.Equal("0901234567", stored.Sdt);
    }

    [Fact]
    public async Task Edit_PutsNguoiDungAndNhanVien()
    {
        // Seeded through apiService before rendering; RenderPage then clears these POSTs from the
        // log.
        var nguoiDung = await apiService.PostAsync<NguoiDung, NguoiDung>("NguoiDung", new NguoiDung { Ho = "Trần", Ten = "Thị Bình", NgaySinh = new DateTime(1990, 1, 1) });
        await apiService.PostAsync<NhanVien, NhanVien>("NhanVien", new NhanVien { NguoiDungId = nguoiDung!.Id, TrangThai = true });
        var page = RenderPage();
        // Only one employee exists, so the first edit button belongs to it.
        page.FindAll("button").First(b => b.TextContent.Contains("Sửa")).Click();

        Assert.Equal("Thị Bình", page.Find("input[placeholder='Nhập tên']").GetAttribute("value"));
        page.Find("input[placeholder='Nhập tên']").Change("Thị Cúc");
        // Unchecking the status box is expected to reach the server as TrangThai false.
        page.Find("input[type=checkbox]").Change(false);
        page.Find("form").Submit();

        Assert.Contains("Trần Thị Cúc", page.Find("tbody").TextContent);
        Assert.Contains("Sửa nhân viên thành công.", LastMessage());
        Assert.Equal(new[] { "PUT /NguoiDung", "PUT /NhanVien", "GET /NhanVien" }, calls.Made);
        var stored = Assert.Single(await StoredNhanViens());
        // A single row that keeps the same NguoiDungId shows that editing updated the records in
        // place rather than creating new ones.
        Assert.Equal(nguoiDung.Id, stored.NguoiDungId);
        Assert.False(stored.TrangThai);
    }

    [Fact]
    public async Task AddPosition_RefusesAnEmptyNameThenAppearsInTheSelect()
    {
        var page = RenderPage();
        page.FindAll("button").First(b => b.TextContent.Contains("Thêm nhân viên")).Click();
        // The position modal is opened from inside the employee modal, whose select is expected to
        // list the new position.
        page.FindAll("button").First(b => b.TextContent.Contains("Thêm chức vụ")).Click();
        var themChucVu = page.FindComponent<ThemChucVu>();

        themChucVu.Find("form").Submit();
        Assert.Contains("Chưa nhập tên chức vụ", LastMessage());
        // The empty name is refused before any POST, so the server list stays empty.
        Assert.Empty(await apiService.GetAsync<List<ChucVu>>("ChucVu"));

        themChucVu.Find("input").Change("Thu ngân");
        themChucVu.Find("form").Submit();
        // The new option appears only because CloseModal raises OnLoad and the parent reloads its
        // positions.
        Assert.Contains(page.FindAll("select option"), o => o.TextContent == "Thu ngân");
        // No form left inside ThemChucVu means OnClose made the parent hide the modal.
        Assert.Empty(themChucVu.FindAll("form"));
    }

    [Fact]
    public void Add_RefusesNoNameDigitsOrSymbolsAndUnderThirteen_PostingNothing()
    {
        var page = RenderPage();
        // The last case is thirteen years ago plus one day, so the person turns 13 tomorrow and is
        // still refused.
        var refusals = new (string Ho, string Ten, DateTime NgaySinh, string Message)[]
        {
            ("", "", new DateTime(1990, 1, 1), "Chưa nhập thông tin Họ Tên"),
            ("Lê", "An2", new DateTime(1990, 1, 1), "Họ hoặc tên chứa ký tự đặc biệt"),
            ("Lê@", "An", new DateTime(1990, 1, 1), "Họ hoặc tên chứa ký tự đặc biệt"),
            ("Lê", "An", DateTime.Today.AddYears(-13).AddDays(1), "Nhân viên phải từ 13 tuổi trở lên."),
        };
        foreach (var refusal in refusals)
        {
            page.FindAll("button").First(b => b.TextContent.Contains("Thêm nhân viên")).Click();
            FillEmployee(page, refusal.Ho, refusal.Ten, refusal.NgaySinh);
            page.Find("form").Submit();
            Assert.Contains(refusal.Message, LastMessage());
        }
        // All four refusals happen in the page before any request, so nothing at all is logged.
        Assert.Empty(calls.Made);
    }

    // Records each call and waits for its answer before handing it on, so that what a click asks of the
    // API is on the page when the click returns.
    private class CallRecorder : DelegatingHandler
    {
        public List<string> Made { get; } = new List<string>();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // AbsolutePath leaves out any query string, so entries look like "POST /NhanVien".
            Made.Add($"{request.Method} {request.RequestUri!.AbsolutePath}");
            // The rest of the pipeline runs on the thread pool, and the calling thread blocks on
            // it, so the request does not depend on the blocked thread.
            var response = Task.Run(async () =>
            {
                var answer = await base.SendAsync(request, cancellationToken);
                // Buffering the body means later reads by ApiService do not wait on the server.
                await answer.Content.LoadIntoBufferAsync();
                return answer;
            }).GetAwaiter().GetResult();
            // An already completed task lets the page's awaits continue at once, inside the same
            // bUnit click.
            return Task.FromResult(response);
        }
    }
}
