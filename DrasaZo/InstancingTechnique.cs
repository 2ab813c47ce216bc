namespace DrasaZo
{
    /// <summary>
    /// Conveys which instancing technique is used.
    /// </summary>
    public enum InstancingTechnique
    {
        VFetchInstancing,
        NoInstancing,
        NoInstancingOrStateBatching
    }
}
