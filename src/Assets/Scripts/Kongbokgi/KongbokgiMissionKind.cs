/*
 * Two mission kinds: beans alone, or beans together with barley.
 */
namespace Kongbokgi
{
    public enum KongbokgiMissionKind
    {
        Bean,
        BeanAndBarley
    }
}
