/*
 * Five body-part groups; All comes first and so is the default value.
 */
namespace CustomAvatar
{
    public enum BodyPartGroups
    {
        All,
        Head,
        BodyTop,
        BodyBottom,
        Accessory
    }
}
