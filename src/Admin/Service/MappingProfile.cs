/*
 * Declares the AutoMapper maps that Program.cs registers: NguoiDung onto itself, and NhanVienDTO
 * onto NhanVien.
 */
using API.Models;
using API.Models.DTO;
using AutoMapper;

namespace Admin.Service
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<NguoiDung, NguoiDung>();
            CreateMap<NhanVienDTO, NhanVien>();
        }
    }
}
