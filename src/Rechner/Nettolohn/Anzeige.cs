namespace KompaktRechner.Rechner.Nettolohn
{
    /// <summary>
    /// Menge an Texten für das Nettolohnmodul.
    /// </summary>
    public class Anzeige
    {
        /// <summary>
        /// Die Anzahl an erhaltenden Texten (= Größe des Feldes).
        /// </summary>
        /// 
        public const int AnzeigeAnzahl = 8;

        /// <summary>
        /// LSt.
        /// </summary>
        /// 
        public const int MitLSt = 0;

        /// <summary>
        /// SolZ.
        /// </summary>
        /// 
        public const int MitSolZ = 1;

        /// <summary>
        /// KiSt.
        /// </summary>
        /// 
        public const int MitKiSt = 2;

        /// <summary>
        /// RV.
        /// </summary>
        /// 
        public const int MitRV = 3;

        /// <summary>
        /// AV.
        /// </summary>
        /// 
        public const int MitAV = 4;

        /// <summary>
        /// PV.
        /// </summary>
        /// 
        public const int MitPV = 5;

        /// <summary>
        /// KV.
        /// </summary>
        /// 
        public const int MitKV = 6;

        /// <summary>
        /// Kindergeld.
        /// </summary>
        /// 
        public const int MitKiGeld = 7;
    }
}
