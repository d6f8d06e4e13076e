/*
 * One Hijri format code, WithOutSlash, at 0, which is also the default value.
 */
namespace DAL.Workflow
{
    public enum Hijri
    {
        WithOutSlash = 0
    }
}
