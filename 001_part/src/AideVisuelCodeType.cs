/// <summary>
/// Enumeration of three values; nothing here reads or assigns them.
/// </summary>
public enum AideVisuelCodeType
{
    ActionsFaitesEtAFaire,
    ActionsFaites,
    Aucune,
}
