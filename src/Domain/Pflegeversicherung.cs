namespace KompaktRechner.Domain
{
    /// <summary>
    /// Pflegeversicherungs-Beitrag mit und ohne Kinder
    /// </summary>
    public enum Pflegeversicherung
    {
        /// <summary>
        /// Members take the values 0 to 5 in declaration order, so reordering changes the number
        /// each class maps to.
        /// </summary>
        MIT_ZUSCHLAG_FÜR_KINDERLOSE,
        OHNE_ZUSCHLAG_FÜR_KINDERLOSE,
        ABSCHLAG_ZWEI_KINDER,
        ABSCHLAG_DREI_KINDER,
        ABSCHLAG_VIER_KINDER,
        ABSCHLAG_FÜNF_KINDER
    }
}
