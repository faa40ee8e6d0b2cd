using KompaktRechner.Domain;

namespace KompaktRechner.Rechner.Lohnsteuer
{
    /// <summary>
    /// Eingabe für den Lohnsteuerrechner.
    /// </summary>
    public sealed class LohnsteuerEingabe
    {
        /// <summary>
        /// Berechnung bis maximal Mai 2022.
        /// </summary>
        /// 
        public bool BisMai2022 { get; set; }

        /// <summary>
        /// Berechnung bis maximal Juli 2023.
        /// </summary>
        /// 
        public bool BisJuli2023 { get; set; }

        /// <summary>
        /// Berechnung für Dezember 2024.
        /// </summary>
        /// 
        public bool Dezember2024 { get; set; }

        /// <summary>
        /// Der Bruttolohn in Euro.
        /// </summary>
        /// <value>
        /// In Euro.
        /// </value>
        public decimal Bruttolohn { get; set; }

        /// <summary>
        /// Steuerjahr.
        /// </summary>
        /// <value>
        /// Das Steuerjahr oder Kalenderjahr.
        /// </value>
        public int Jahr { get; set; } = 2025;

        /// <summary>
        /// Zeitraum für den Lohnsteuerabzug.
        /// </summary>
        /// <value>Dieser Zeitraum bestimmt, für welchen Zeitraum das Bruttoarbeitsentgelt als sonstige Bezüge gezahlt wird.</value>
        public LZZ LZZ { get; set; } = LZZ.Monat;

        /// <summary>
        /// Zahl an Kindern.
        /// </summary>
        /// <value>Halbe Kinderfreibeträge zählen 0.5.</value>
        public decimal ZKF { get; set; }

        /// <summary>
        /// Bundesland.
        /// </summary>
        /// <value>Das Bundesland.</value>
        public Bundesland Bundesland { get; set; } = Bundesland.BadenWürttemberg;

        /// <summary>
        /// Kirchensteuersatz.
        /// </summary>
        /// <value>Der Steuersatz als Anteil, 0.08 für 8 %.</value>
        public decimal KiStSatz { get; set; } = Kirchensteuersatz.KiStSatz8.Prozentsatz;

        /// <summary>
        /// Ob privat krankenvesichert.
        /// </summary>
        /// <value>0 für gesetzlich, 1 für privat.</value>
        public int PKV { get; set; }

        /// <summary>
        /// Arbeitnehmer-Zusatzbeitragsatz.
        /// </summary>
        /// <value>KVZ.</value>
        public decimal KVZ { get; set; }

        /// <summary>
        /// PKPV.
        /// </summary>
        public decimal PKPV { get; set; }

        /// <summary>
        /// Kirchensteuer in der Analayse.
        /// </summary>
        /// <value>Analyseparameter.</value>
        public bool AnalyseMitKiSt { get; set; } = true;

        /// <summary>
        /// Solidaritätszuschlag in der Analayse.
        /// </summary>
        /// <value>Analyseparameter.</value>
        public bool AnalyseMitSolz { get; set; } = true;

        /// <summary>
        /// Statutory pension insurance; when false, the calculator ignores the state's east/west
        /// value.
        /// </summary>
        public bool RVGesetzlich { get; set; } = true;

        /// <summary>
        /// Zuschlag Pflegeversicherung.
        /// </summary>
        /// 
        public bool PVZ { get; set; }

        /// <summary>
        /// Pflegeversicherung in der Analayse.
        /// </summary>
        /// <value>Analyseparameter.</value>
        public Pflegeversicherung Pflegeversicherung { get; set; } = Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE;

        /// <summary>
        /// Steuerklasse.
        /// </summary>
        /// <value>Die Eingabe für Lohnsteuerklasse.</value>
        public StKl StKl { get; set; } = StKl.I;

        /// <summary>
        /// Faktorverfahren bei Steuerklasse IV.
        /// </summary>
        /// <value>Der Faktor ist Null oder Eins.</value>
        public bool AF { get; set; }

        /// <summary>
        /// Faktor im Faktorverfahren.
        /// </summary>
        /// <value> 0 &lt; f &lt; 1. </value>
        public decimal F { get; set; } = 1;

        /// <summary>
        /// Lohnsteuer-Freibetrag.
        /// </summary>
        /// <value>Der Freibetrag mindert den Bruttoarbeitsslohn.</value>
        public decimal Freibetrag { get; set; }

        /// <summary>
        /// Lohnsteuer-Hinzurechnungsbetrag.
        /// </summary>
        public decimal Hinzurechnungsbetrag { get; set; }
    }
}
