namespace Kassa
{
    /// <summary>
    /// Declares ImportArt; none is the last member, so the zero default is PLU.
    /// </summary>
    public enum ImportArt
    {
        PLU,
        Sparte,
        Bediener,

        Taste,
        Zifferntaste,
        PreisEbene,
        Seite,
        Layout,

        none
    }
}
