using KompaktRechner.Core.LSt;
using KompaktRechner.Domain;
using System;

using static System.Math;

namespace KompaktRechner.Rechner.Lohnsteuer
{
    /// <summary>
    /// Der Lohnsteuerrechner ist eine Versammlung von elektronischen Lohnsteuertabellen.
    /// </summary>
    public sealed class Lohnsteuerrechner
    {
        /// <summary>
        /// Standardname.
        /// </summary>
        /// 
        public const string Name = "Lohnsteuertabellen";

        /// <summary>
        /// Steuerjahr.
        /// </summary>
        /// <value>Das Steuerjahr oder Kalenderjahr.</value>
        public int Jahr
        {
            // Setting Jahr reruns the calculation but keeps the current flag; flag is only derived
            // from the period and date options in Ausgabe(LohnsteuerEingabe).
            get => jahr;
            set
            {
                jahr = value;
                Ausgabe();
            }
        }

        private int jahr;

        /// <summary>
        /// Auswahl des Programmablaufplans innerhalb eines Jahres (0 oder 1).
        /// </summary>
        /// <value>Der Flag.</value>
        public int Flag
        {
            // Flag is passed with jahr to PAP.LStWeiche to pick the program; setting it here
            // bypasses the derivation in Ausgabe(LohnsteuerEingabe).
            get => flag;
            set
            {
                flag = value;
                Ausgabe();
            }
        }

        private int flag;

        /// <summary>
        /// Der Bruttolohn in Euro.
        /// </summary>
        /// <value>In Euro.</value>
        public decimal Bruttolohn
        {
            get => bruttolohn;
            set
            {
                bruttolohn = value;
                Ausgabe();
            }
        }

        private decimal bruttolohn;

        /// <summary>
        /// Zeitraum für den Lohnsteuerabzug.
        /// </summary>
        /// <value>Dieser Zeitraum bestimmt, für welchen Zeitraum das Bruttoarbeitsentgelt als sonstige Bezüge gezahlt wird.</value>
        public LZZ LZZ
        {
            get => lzz;
            set
            {
                lzz = value;
                Ausgabe();
            }
        }

        private LZZ lzz;

        /// <summary>
        /// Zahl an Kindern.
        /// </summary>
        /// <value>Halbe Kinderfreibeträge zählen 0.5.</value>
        public decimal ZKF
        {
            get => zkf;
            set
            {
                zkf = value;
                Ausgabe();
            }
        }

        private decimal zkf;

        /// <summary>
        /// Das Bundesland.
        /// </summary>
        public Bundesland Bundesland
        {
            get => bundesland;
            set
            {
                bundesland = value;
                Ausgabe();
            }
        }

        private Bundesland bundesland;

        /// <summary>
        /// Church tax rate as a fraction, 0.08 for 8 %; it multiplies the assessment base BK,
        /// which is in cents.
        /// </summary>
        public decimal KiStSatz
        {
            get => kistsatz;
            set
            {
                kistsatz = value;
                Ausgabe();
            }
        }

        private decimal kistsatz;

        /// <summary>
        /// Kirchensteuer in der Analayse.
        /// </summary>
        /// <value>Analyseparameter.</value>
        public bool MitKiSt
        {
            // Only the Analyse totals and marginal burden depend on this; the Tabelle rows always
            // carry church tax.
            get => mitKiSt;
            set
            {
                mitKiSt = value;
                Ausgabe();
            }
        }

        private bool mitKiSt;

        /// <summary>
        /// Solidaritätszuschlag in der Analayse.
        /// </summary>
        /// <value>Analyseparameter.</value>
        public bool MitSolz
        {
            // Like MitKiSt, this affects Analyse only; Tabelle always includes the surcharge.
            get => mitSolz;
            set
            {
                mitSolz = value;
                Ausgabe();
            }
        }

        private bool mitSolz;

        public bool RVGesetzlich
        {
            // True passes the Bundesland's Ost value as KRV to the PAP; false passes 2.
            get => rVGesetzlich;
            set
            {
                rVGesetzlich = value;
                Ausgabe();
            }
        }

        private bool rVGesetzlich;

        /// <summary>
        /// Ob privat krankenvesichert.
        /// </summary>
        /// <value>0 für gesetzlich, 1 für privat.</value>
        public int PKV
        {
            get => pkv;
            set
            {
                pkv = value;
                Ausgabe();
            }
        }

        private int pkv;

        /// <summary>
        /// PKPV.
        /// </summary>
        public decimal PKPV
        {
            get => pkpv;
            set
            {
                pkpv = value;
                Ausgabe();
            }
        }

        private decimal pkpv;

        /// <summary>
        /// Zuschlag Pflegeversicherung.
        /// </summary>
        /// 
        public bool PVZ
        {
            // Used only for years before 2024; from 2024 on, Pflegeversicherung decides PVZ and
            // PVA instead.
            get => pvz;
            set
            {
                pvz = value;
                Ausgabe();
            }
        }

        private bool pvz;

        /// <summary>
        /// Pflegeversicherung in der Analayse.
        /// </summary>
        /// <value>Analyseparameter.</value>
        public Pflegeversicherung Pflegeversicherung
        {
            // Ignored before 2024, when PVZ alone is passed.
            get => pflegeversicherung;
            set
            {
                pflegeversicherung = value;
                Ausgabe();
            }
        }

        private Pflegeversicherung pflegeversicherung;

        /// <summary>
        /// Arbeitnehmer-Zusatzbeitragsatz.
        /// </summary>
        /// <value>KVZ.</value>
        public decimal KVZ
        {
            get => kvz;
            set
            {
                kvz = value;
                Ausgabe();
            }
        }

        private decimal kvz;

        /// <summary>
        /// Steuerklasse.
        /// </summary>
        /// <value>Die Eingabe für Lohnsteuerklasse.</value>
        public StKl STKL
        {
            get => stkl;
            set
            {
                stkl = value;
                Ausgabe();
            }
        }

        private StKl stkl;

        /// <summary>
        /// Faktorverfahren bei Steuerklasse IV.
        /// </summary>
        /// <value>Der Faktor ist Null oder Eins.</value>
        public bool AF
        {
            // Takes effect only when STKL is IV, and only for Analyse; the Tabelle rows always run
            // without the factor.
            get => af;
            set
            {
                af = value;
                Ausgabe();
            }
        }

        private bool af;

        /// <summary>
        /// Faktor im Faktorverfahren.
        /// </summary>
        /// <value> 0 &lt; f &lt; 1. </value>
        public decimal F
        {
            // Passed to the PAP only together with AF under tax class IV; otherwise F is forced to
            // 1.
            get => f;
            set
            {
                f = value;
                Ausgabe();
            }
        }

        private decimal f;

        /// <summary>
        /// Lohnsteuer-Freibetrag.
        /// </summary>
        /// <value>Der Freibetrag mindert den Bruttoarbeitsslohn.</value>
        public decimal Freibetrag
        {
            // Multiplied by 100 into cents as LZZFREIB for every run.
            get => freibetrag;
            set
            {
                freibetrag = value;
                Ausgabe();
            }
        }

        private decimal freibetrag;

        /// <summary>
        /// Lohnsteuer-Hinzurechnungsbetrag.
        /// </summary>
        public decimal Hinzurechnungsbetrag
        {
            // Passed in cents as LZZHINZU.
            get => hinzurechnungsbetrag;
            set
            {
                hinzurechnungsbetrag = value;
                Ausgabe();
            }
        }

        private decimal hinzurechnungsbetrag;

        /// <summary>
        /// Lohnsteuertabelle.
        /// </summary>
        /// 
        public LohnsteuerTabelle Tabelle { get; private set; }

        /// <summary>
        /// Erweiterte Lohnanalyse.
        /// </summary>
        /// 
        public LohnsteuerAnalyse Analyse { get; set; }

        /// <summary>
        /// Schaltet den Lohnsteuerrechner mit Standardanweisungen ein.
        /// </summary>
        /// 
        public Lohnsteuerrechner() : this(new LohnsteuerEingabe())
        { }

        /// <summary>
        /// Schaltet den Lohnsteuerrechner mit expliziten Anweisungenein.
        /// </summary>
        /// <param name="eingabe">Lohnsteuer-Eingaben.</param>
        public Lohnsteuerrechner(LohnsteuerEingabe eingabe)
        {
            // Tabelle and Analyse must exist before the first calculation, because Ausgabe writes
            // into them rather than creating them.
            Tabelle = new LohnsteuerTabelle();
            Analyse = new LohnsteuerAnalyse();
            Ausgabe(eingabe);
        }

        /// <summary>
        /// Zeigt einen Rechenvorgang von Lohnsteuer.
        /// </summary>
        /// <param name="eingabe">Lohnsteuer-Eingaben.</param>
        public void Ausgabe(LohnsteuerEingabe eingabe)
        {
            // Fields are assigned directly instead of through the properties, so the calculation
            // runs once at the end rather than once per input.
            jahr = eingabe.Jahr;

            // Flag defaults to 0 and becomes 1 only for a period other than LZZ.Jahr in 2022 with
            // BisMai2022, in 2023 with BisJuli2023, or in 2024 without Dezember2024. Example:
            // 2024, monthly period, Dezember2024 false gives 1; the same with LZZ.Jahr gives 0.
            flag = 0;
            if (jahr == 2022 && eingabe.BisMai2022)
            {
                flag = eingabe.LZZ.Equals(LZZ.Jahr) ? 0 : 1;
            }
            if (jahr == 2023 && eingabe.BisJuli2023)
            {
                flag = eingabe.LZZ.Equals(LZZ.Jahr) ? 0 : 1;
            }
            if (jahr == 2024)
            {
                flag = eingabe.LZZ.Equals(LZZ.Jahr) || eingabe.Dezember2024 ? 0 : 1;
            }

            this.bruttolohn = eingabe.Bruttolohn;
            this.lzz = eingabe.LZZ;
            this.zkf = eingabe.ZKF;
            this.bundesland = eingabe.Bundesland;
            this.kistsatz = eingabe.KiStSatz;
            this.rVGesetzlich = eingabe.RVGesetzlich;
            this.pkv = eingabe.PKV;
            this.pkpv = eingabe.PKPV;
            this.pvz = eingabe.PVZ;
            this.pflegeversicherung = eingabe.Pflegeversicherung;
            this.kvz = eingabe.KVZ;
            this.mitKiSt = eingabe.AnalyseMitKiSt;
            this.mitSolz = eingabe.AnalyseMitSolz;
            this.stkl = eingabe.StKl;
            this.af = eingabe.AF;
            this.f = eingabe.F;
            this.freibetrag = eingabe.Freibetrag;
            this.hinzurechnungsbetrag = eingabe.Hinzurechnungsbetrag;

            Ausgabe();
        }

        private void Ausgabe()
        {
            // The program object is chosen by year and flag on each run, so changes to Jahr or
            // Flag take effect immediately.
            PAP pap = PAP.LStWeiche(jahr, flag);

            // A fresh PAPEingabe per run means inputs not set below keep their defaults and
            // nothing carries over from the previous run.
            PAPEingabe eingabe = new PAPEingabe();

            // The PAP works in cents, so euro amounts are multiplied by 100: 3000 euros become RE4
            // 300000.
            eingabe.RE4 = bruttolohn * 100;

            if (rVGesetzlich)
            {
                eingabe.KRV = bundesland.Ost;
            }
            else
            {
                eingabe.KRV = 2;
            }
            eingabe.PVS = bundesland.PVS;
            eingabe.PKV = pkv;
            eingabe.PKPV = pkpv * 100;

            // Before 2024 the plain PVZ flag maps to 0 or 1; from 2024 the enum sets PVZ, and in
            // every case except the surcharge also PVA, counting from 0 for
            // OHNE_ZUSCHLAG_FÜR_KINDERLOSE up to 4 for ABSCHLAG_FÜNF_KINDER.
            if (jahr < 2024)
            {
                eingabe.PVZ = pvz ? 1 : 0;
            }
            else
            {
                switch (pflegeversicherung)
                {
                    case Pflegeversicherung.MIT_ZUSCHLAG_FÜR_KINDERLOSE: eingabe.PVZ = 1; break;
                    case Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE: eingabe.PVZ = 0; eingabe.PVA = 0; break;
                    case Pflegeversicherung.ABSCHLAG_ZWEI_KINDER: eingabe.PVZ = 0; eingabe.PVA = 1; break;
                    case Pflegeversicherung.ABSCHLAG_DREI_KINDER: eingabe.PVZ = 0; eingabe.PVA = 2; break;
                    case Pflegeversicherung.ABSCHLAG_VIER_KINDER: eingabe.PVZ = 0; eingabe.PVA = 3; break;
                    case Pflegeversicherung.ABSCHLAG_FÜNF_KINDER: eingabe.PVZ = 0; eingabe.PVA = 4; break;
                }
            }

            eingabe.KVZ = kvz;
            eingabe.ZKF = zkf;
            // The table runs use fixed R 1, AF 0 and F 1, so the factor procedure never affects
            // Tabelle.
            eingabe.R = 1;
            eingabe.LZZFREIB = freibetrag * 100;
            eingabe.LZZHINZU = hinzurechnungsbetrag * 100;
            eingabe.AF = 0;
            eingabe.F = 1;
            // The period's Lzz code is passed, not the enum itself.
            eingabe.LZZ = lzz.Lzz;

            // The six runs reuse the same input object and change only STKL; each pap result is
            // read right after its LST call, before the next class is run.
            eingabe.STKL = StKl.I.Wert;
            pap.LST(eingabe);

            // Each row is rounded to cents half away from zero; church tax is first floored in
            // cents, so with BK 10000 cents and a rate of 0.08 it gives 800 cents, or 8.00 euros.
            Tabelle.Lohnsteuer[0] = Round(pap.LSTLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Solidaritätszuschlag[0] = Round(pap.SOLZLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Kirchensteuer[0] = Round(Floor(pap.BK * kistsatz) / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Maßstabsteuer[0] = Round(pap.BK / 100, 2, MidpointRounding.AwayFromZero);

            eingabe.STKL = StKl.II.Wert;
            pap.LST(eingabe);

            Tabelle.Lohnsteuer[1] = Round(pap.LSTLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Solidaritätszuschlag[1] = Round(pap.SOLZLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Kirchensteuer[1] = Round(Floor(pap.BK * kistsatz) / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Maßstabsteuer[1] = Round(pap.BK / 100, 2, MidpointRounding.AwayFromZero);

            eingabe.STKL = StKl.III.Wert;
            pap.LST(eingabe);

            Tabelle.Lohnsteuer[2] = Round(pap.LSTLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Solidaritätszuschlag[2] = Round(pap.SOLZLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Kirchensteuer[2] = Round(Floor(pap.BK * kistsatz) / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Maßstabsteuer[2] = Round(pap.BK / 100, 2, MidpointRounding.AwayFromZero);

            eingabe.STKL = StKl.IV.Wert;
            pap.LST(eingabe);

            Tabelle.Lohnsteuer[3] = Round(pap.LSTLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Solidaritätszuschlag[3] = Round(pap.SOLZLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Kirchensteuer[3] = Round(Floor(pap.BK * kistsatz) / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Maßstabsteuer[3] = Round(pap.BK / 100, 2, MidpointRounding.AwayFromZero);

            eingabe.STKL = StKl.V.Wert;
            pap.LST(eingabe);

            Tabelle.Lohnsteuer[4] = Round(pap.LSTLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Solidaritätszuschlag[4] = Round(pap.SOLZLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Kirchensteuer[4] = Round(Floor(pap.BK * kistsatz) / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Maßstabsteuer[4] = Round(pap.BK / 100, 2, MidpointRounding.AwayFromZero);

            eingabe.STKL = StKl.VI.Wert;
            pap.LST(eingabe);

            Tabelle.Lohnsteuer[5] = Round(pap.LSTLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Solidaritätszuschlag[5] = Round(pap.SOLZLZZ / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Kirchensteuer[5] = Round(Floor(pap.BK * kistsatz) / 100, 2, MidpointRounding.AwayFromZero);
            Tabelle.Maßstabsteuer[5] = Round(pap.BK / 100, 2, MidpointRounding.AwayFromZero);

            // Runs again for the class actually chosen, which is the run Analyse reads.
            eingabe.STKL = stkl.Wert;

            // The factor is applied only for class IV with AF set; otherwise AF stays 0 and F 1
            // from the table setup.
            if (stkl == StKl.IV && af)
            {
                eingabe.AF = 1;
                eingabe.F = f;
            }

            pap.LST(eingabe);

            // With no wage the Vorsorgepauschale is reported as 0; otherwise VSP is copied
            // unscaled, unlike the other amounts, which are divided by 100.
            if (bruttolohn != 0)
            {
                Analyse.Vorsorgepauschale = pap.VSP;
            }
            else
            {
                Analyse.Vorsorgepauschale = 0;
            }

            Analyse.Lohnsteuer = Round(pap.LSTLZZ / 100, 2, MidpointRounding.AwayFromZero);
            // summe1 keeps the unrounded euro sum used as the baseline for the marginal burden,
            // while Analyse keeps the rounded values.
            var summe1 = pap.LSTLZZ / 100;

            if (mitSolz)
            {
                Analyse.Solidaritätszuschlag = Round(pap.SOLZLZZ / 100, 2, MidpointRounding.AwayFromZero);
                summe1 += pap.SOLZLZZ / 100;
            }
            else
            {
                Analyse.Solidaritätszuschlag = 0;
            }

            if (mitKiSt)
            {
                Analyse.Kirchensteuer = Round(Floor(pap.BK * kistsatz) / 100, 2, MidpointRounding.AwayFromZero);
                // Unlike the displayed church tax, the baseline adds BK times the rate without
                // flooring, matching how summe is built below.
                summe1 += pap.BK * kistsatz / 100;
            }
            else
            {
                Analyse.Kirchensteuer = 0;
            }

            // Gesamt adds the already rounded amounts, and a switched-off surcharge or church tax
            // contributes 0.
            Analyse.Gesamt = Analyse.Lohnsteuer + Analyse.Kirchensteuer + Analyse.Solidaritätszuschlag;

            if (bruttolohn == 0)
            {
                Analyse.Durchschnittsbelastung = 0;
            }
            else
            {
                // Durchschnittsbelastung is a fraction of gross pay: 300 euros of tax on 3000
                // euros gives 0.1.
                Analyse.Durchschnittsbelastung = Analyse.Gesamt / bruttolohn;
            }

            decimal diff;
            // The step added to the wage is in cents: 20 times the period units, that is 72000
            // cents for a year, 6000 for a month, 1400 for a week and 200 for a day.
            decimal stundenlohnberechnungsfaktor = 20;

            if (lzz.Equals(LZZ.Jahr))
            {
                diff = 3600 * stundenlohnberechnungsfaktor;
            }
            else if (lzz.Equals(LZZ.Monat))
            {
                diff = 300 * stundenlohnberechnungsfaktor;
            }
            else if (lzz.Equals(LZZ.Woche))
            {
                diff = 70 * stundenlohnberechnungsfaktor;
            }
            else if (lzz.Equals(LZZ.Tag))
            {
                diff = 10 * stundenlohnberechnungsfaktor;
            }
            else
            {
                // Any other period throws here, after Tabelle and most of Analyse have already
                // been updated; Grenzbelastung then keeps its previous value.
                throw new ArgumentException("Fehler: Ungültiger LZZ");
            }

            // Class III doubles the step, so a monthly run adds 12000 cents.
            if (stkl == StKl.III)
            {
                diff *= 2;
            }

            // Only RE4 changes; every other input, including class and factor, stays as in the
            // Analyse run, so the difference isolates the effect of the extra wage.
            eingabe.RE4 = bruttolohn * 100 + diff;

            pap.LST(eingabe);

            // The sum is built the same way as summe1, with the same MitSolz and MitKiSt switches,
            // so switched-off parts drop out of both.
            decimal summe = pap.LSTLZZ / 100;

            if (mitSolz)
            {
                summe += pap.SOLZLZZ / 100;
            }

            if (mitKiSt)
            {
                summe += pap.BK * kistsatz / 100;
            }

            // The euro difference times 100 gives cents, divided by the cent step, so the result
            // is a fraction. Example: monthly class I, step 6000 cents; if the sum rises from 500
            // to 520 euros, the marginal burden is 20 times 100 over 6000, about 0.333.
            Analyse.Grenzbelastung = (summe - summe1) * 100 / diff;
        }
    }
}
