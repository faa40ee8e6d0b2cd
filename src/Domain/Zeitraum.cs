namespace KompaktRechner.Domain
{
    /// <summary>
    /// Ein benannter Zeitraum mit seiner Länge in Tagen.
    /// </summary>
    public abstract class Zeitraum
    {
        protected Zeitraum(string name, int tage)
        {
            Name = name;
            Tage = tage;
        }

        public string Name { get; }

        public int Tage { get; }
    }
}
