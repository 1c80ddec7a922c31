// Stand-in for the shop's API backend, which is not in this repo. It keeps ChucVu, NguoiDung and
// NhanVien in lists in memory (nothing seeded, all lost when it stops) and answers only the routes
// the Admin site calls. It listens on this machine only; its address is "Urls" in appsettings.json.
using API.Models;
using API.Models.DTO;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

var chucVus = new List<ChucVu>();
var nguoiDungs = new List<NguoiDung>();
var nhanViens = new List<NhanVien>();

app.MapGet("/ChucVu", () => chucVus);
app.MapPost("/ChucVu", (ChucVu chucVu) => { chucVu.Id = Guid.NewGuid(); chucVus.Add(chucVu); return chucVu; });
app.MapPost("/NguoiDung", (NguoiDung nguoiDung) => { nguoiDung.Id = Guid.NewGuid(); nguoiDungs.Add(nguoiDung); return nguoiDung; });
app.MapPut("/NguoiDung", (NguoiDung nguoiDung) => Replace(nguoiDungs, nguoiDung, nd => nd.Id == nguoiDung.Id));
app.MapPost("/NhanVien", (NhanVien nhanVien) => { nhanVien.Id = Guid.NewGuid(); nhanViens.Add(nhanVien); return nhanVien; });
app.MapPut("/NhanVien", (NhanVien nhanVien) => Replace(nhanViens, nhanVien, nv => nv.Id == nhanVien.Id));
app.MapGet("/NhanVien", () => nhanViens.Select(nv =>
{
    var nd = nguoiDungs.FirstOrDefault(n => n.Id == nv.NguoiDungId) ?? new NguoiDung();
    return new NhanVienDTO
    {
        Id = nv.Id, Ho = nd.Ho, Ten = nd.Ten, Sdt = nd.Sdt, Gmail = nd.Gmail, NgaySinh = nd.NgaySinh,
        TrangThai = nv.TrangThai, NguoiDungId = nv.NguoiDungId, ChucVuId = nv.ChucVuId
    };
}));

app.Run();

// PUT: replace the stored item with the same Id, 404 when there is none.
static IResult Replace<T>(List<T> list, T item, Predicate<T> sameId)
{
    var index = list.FindIndex(sameId);
    if (index < 0) return Results.NotFound();
    list[index] = item;
    return Results.Ok();
}
