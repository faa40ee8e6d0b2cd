using KompaktRechner.Domain;
using KompaktRechner.Rechner.Lohnsteuer;

namespace KompaktRechner.Rechner.Nettolohn
{
    /// <summary>
    /// Eingabe für den Nettolohnrechner.
    /// </summary>
    public sealed class NettolohnEingabe
    {
        /// <summary>
        /// Brutto-Arbeitslohn.
        /// </summary>
        /// 
        public decimal Arbeitslohn { get; set; }

        /// <summary>
        /// Versorgungsbezug.
        /// </summary>
        /// 
        public decimal Versorgungsbezug { get; set; }

        /// <summary>
        /// Versorgungsbezug im Erstmonat für den Versorgungsfreibetrag.
        /// </summary>
        /// 
        public decimal VFBBetragErstmonat { get; set; }

        /// <summary>
        /// Sonderzahlungen im Erstjahr.
        /// </summary>
        /// 
        public decimal VFBSonderzahlungenErstjahr { get; set; }

        /// <summary>
        /// Jahr des ersten Versorgungsbezugs.
        /// </summary>
        /// 
        public int VFBErstjahr { get; set; } = 2025;

        /// <summary>
        /// Arbeitslohn als Versorgungsbezug.
        /// </summary>
        /// 
        public bool AlsVersorgungsbezug { get; set; }

        /// <summary>
        /// Zahl der Monate, für die der Versorgungsbezug gezahlt wird.
        /// </summary>
        /// 
        public int VFBMonate { get; set; } = 12;

        /// <summary>
        /// Lohnsteuer-Freibetrag.
        /// </summary>
        /// 
        public decimal Freibetrag { get; set; }

        /// <summary>
        /// Lohnsteuer-Hinzurechnungsbetrag.
        /// </summary>
        /// 
        public decimal Hinzurechnungsbetrag { get; set; }

        /// <summary>
        /// Beitrag zur privaten Kranken- und Pflegeversicherung.
        /// </summary>
        /// 
        public decimal PKPV { get; set; }

        /// <summary>
        /// Zahl der Kinderfreibeträge.
        /// </summary>
        /// 
        public decimal KinderFBZahl { get; set; }

        /// <summary>
        /// laufendes Jahr.
        /// </summary>
        /// 
        public int Jahr { get; set; } = 2025;

        /// <summary>
        /// Mit Altersentlastungsbetrag.
        /// </summary>
        /// 
        public bool MitAltersentlastungsbetrag { get; set; }

        /// <summary>
        /// vom voraussichtlichen Jahresarbeitslohn abweichender Beitragsbemessungsgrundlage in der Sozialversicherung.
        /// </summary>
        /// 
        public decimal AbweichendeSVBemGrdl { get; set; }

        /// <summary>
        /// Entgeltbetrag im Rahmen der Altersversorgung.
        /// </summary>
        /// 
        public decimal EntgeltAndDV { get; set; }

        /// <summary>
        /// Zusatzbeitragssatz der Krankenversicherung.
        /// </summary>
        /// 
        public decimal KVZ { get; set; }

        /// <summary>
        /// Zuschlag.
        /// </summary>
        /// 
        public decimal Zuschlag { get; set; }

        /// <summary>
        /// Abzüge vom Netto.
        /// </summary>
        /// 
        public decimal Abzüge { get; set; }

        /// <summary>
        /// Entgeltabrechnungszeitraum.
        /// </summary>
        /// 
        public NettolohnLZZ LZZ { get; set; } = NettolohnLZZ.Monat;

        /// <summary>
        /// Steuerklasse.
        /// </summary>
        /// 
        public StKl StKl { get; set; } = StKl.I;

        /// <summary>
        /// Faktor bei Steuerklasse IV.
        /// </summary>
        /// 
        public decimal F { get; set; } = 1;

        /// <summary>
        /// Bundesland.
        /// </summary>
        /// 
        public Bundesland Bundesland { get; set; } = Bundesland.BadenWürttemberg;

        /// <summary>
        /// gesetzliche RV.
        /// </summary>
        /// 
        public bool RVGesetzlich { get; set; } = true;

        /// <summary>
        /// Krankenversicherung (gesetzlich oder privat).
        /// </summary>
        /// 
        public Krankenversicherung PKV { get; set; } = Krankenversicherung.Gesetzlich;

        /// <summary>
        /// Kirchensteuersatz.
        /// </summary>
        /// 
        public Kirchensteuersatz KiStSatz { get; set; } = Kirchensteuersatz.KiStSatz8;

        /// <summary>
        /// Jahr für Altersentlastungsbetrag.
        /// </summary>
        /// 
        public int AltersentlastungsbetragJahr { get; set; } = 2025;

        /// <summary>
        /// Status als Minijob.
        /// </summary>
        /// 
        public bool MinijobGleitzone { get; set; } = true;

        /// <summary>
        /// Minijobwechsel im Oktober 2022.
        /// </summary>
        /// 
        public bool Minijob2022AbOktober { get; set; } = true;

        /// <summary>
        /// Rechenzeitraum bis zum Juli 2023.
        /// </summary>
        /// 
        public bool BisJuli2023 { get; set; }

        /// <summary>
        /// Dezember 2024.
        /// </summary>
        /// 
        public bool Dezember2024 { get; set; }

        /// <summary>
        /// Status in der Pflegeversicherung.
        /// </summary>
        /// 
        public Pflegeversicherung Pflegeversicherung { get; set; } = Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE;

        /// <summary>
        /// U1-Satz.
        /// </summary>
        /// 
        public decimal U1Prozentsatz {  get; set; }

        /// <summary>
        /// U2-Satz.
        /// </summary>
        /// 
        public decimal U2Prozentsatz { get; set; }

        /// <summary>
        /// Mit U3-Umlage.
        /// </summary>
        /// 
        public bool MitU3 { get; set; } = true;

        /// <summary>
        /// RV ist bezahlungsrelevant.
        /// </summary>
        /// 
        public bool MitRV { get; set; } = true;

        /// <summary>
        /// AV ist bezahlungsrelevant.
        /// </summary>
        /// 
        public bool MitAV { get; set; } = true;

        /// <summary>
        /// PV ist bezahlungsrelevant.
        /// </summary>
        /// 
        public bool MitPV { get; set; } = true;

        /// <summary>
        /// KV ist bezahlungsrelevant.
        /// </summary>
        /// 
        public bool MitKV { get; set; } = true;

        /// <summary>
        /// LSt ist bezahlungsrelevant.
        /// </summary>
        /// 
        public bool MitLSt { get; set; } = true;

        /// <summary>
        /// SolZ ist bezahlungsrelevant.
        /// </summary>
        /// 
        public bool MitSolz { get; set; } = true;

        /// <summary>
        /// KiSt ist bezahlungsrelevant.
        /// </summary>
        /// 
        public bool MitKiSt { get; set; } = true;

        /// <summary>
        /// Kindergeld ist bezahlungsrelevant.
        /// </summary>
        /// 
        public bool MitKiGeld { get; set; } = true;

        /// <summary>
        /// Anzahl an Empfängern von Kindergeld.
        /// </summary>
        /// 
        public int KindergeldZahl { get; set; }

        /// <summary>
        /// Betrag an Kindergeld.
        /// </summary>
        /// 
        public decimal KindergeldBetrag { get; set; }
    }
}
