/*
 * Contact relationship kinds, numbered from SignificantOther (0) through Custom (4).
 */
namespace Intersoft.Crosslight
{
    public enum RelationshipType
    {
        SignificantOther,
        Child,
        Other,
        JobPartnerAssistant,
        Custom
    }
}
