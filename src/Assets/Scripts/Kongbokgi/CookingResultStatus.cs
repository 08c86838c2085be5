/*
 * Three cooking outcomes, ordered from undercooked through well cooked to burned.
 */
namespace Kongbokgi
{
    public enum CookingResultStatus
    {
        UnderCooked,
        WellCooked,
        Burned
    }
}
