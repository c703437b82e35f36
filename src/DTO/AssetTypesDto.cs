/*
 * Two asset kinds, kept in namespace Belvevik.Dto, which Belvevik.DTO files import.
 */
namespace Belvevik.Dto
{
    public enum AssetTypesDto
    {
        Model,
        Builder3DModel
    }
}
