/*
 * Computes income tax for a taxable income, year and tariff, then weighs child benefit against the
 * child and care allowances, and adds solidarity surcharge and church tax. An input object or any
 * property setter stores values into private fields and reruns the private Ausgabe, which refills
 * every output property from scratch. Ausgabe calls the shared Tarifweiche twice, first on the
 * full income and then on the income reduced by the allowances. It reads the results right after
 * each call, so the order of those steps matters. Year-dependent amounts come from
 * EStParameterProvider.Parameter(jahr).
 */
using System;
using KompaktRechner.Core.ESt;
using KompaktRechner.Domain;

namespace KompaktRechner.Rechner.Einkommensteuer
{
    /// <summary>
    /// Eingabe für den Einkommensteuer-Rechner.
    /// </summary>
    public sealed class EinkommensteuerEingabe
    {
        public decimal ZvEk { get; set; }
        public int Jahr { get; set; } = 2025;
        public Tarif Tarif { get; set; } = Tarif.Grundtarif;

        /// <summary>
        /// A nonzero ...Betrag overrides the matching ...Zahl. With a zero amount, the calculator
        /// multiplies the count by the yearly parameters instead, so an all-zero input means no
        /// allowance and no child benefit.
        /// </summary>
        public decimal KinderFBZahl { get; set; }
        public decimal KinderFBBetrag { get; set; }
        public decimal BetreuFBZahl { get; set; }
        public decimal BetreuFBBetrag { get; set; }
        public int KindergeldZahl { get; set; }
        public decimal KindergeldBetrag { get; set; }

        public bool MitSolz { get; set; } = true;
        public bool MitKiSt { get; set; } = true;
        public Kirchensteuersatz KiStSatz { get; set; } = Kirchensteuersatz.KiStSatz8;
    }

    /// <summary>
    /// Einkommensteuerrechner — berechnet die tarifliche Einkommensteuer sowie
    /// die Steuerbeträge unter Berücksichtigung von Kindergeld, Kinder- und
    /// Betreuungsfreibeträgen, Solidaritätszuschlag und Kirchensteuer.
    /// </summary>
    public sealed class Einkommensteuerrechner
    {
        public const string Name = "Einkommensteuertabellen";

        #region Felder Eingabe

        /// <summary>
        /// These fields mirror the input. Setters write here and recompute at once, while
        /// Ausgabe(EinkommensteuerEingabe) writes all of them first and recomputes only once.
        /// </summary>
        private decimal zvek;
        private int jahr;
        private Tarif tarif;
        private Kirchensteuersatz kiStSatz;

        private decimal kinderFBZahl;
        private decimal kinderFBBetrag;
        private decimal betreuFBZahl;
        private decimal betreuFBBetrag;
        private int kindergeldZahl;
        private decimal kindergeldBetrag;
        private bool mitSolz;
        private bool mitKiSt;

        #endregion

        #region Eingaben

        /// <summary>
        /// Every input setter follows this pattern: store the value, then recompute all outputs.
        /// Setting several inputs in a row therefore recalculates once per setter.
        /// </summary>
        public decimal ZvEk
        {
            get { return zvek; }
            set
            {
                zvek = value;
                Ausgabe();
            }
        }

        public int Jahr
        {
            get { return jahr; }
            set
            {
                jahr = value;
                Ausgabe();
            }
        }

        public Tarif Tarif
        {
            get { return tarif; }
            set
            {
                tarif = value;
                Ausgabe();
            }
        }

        public decimal KinderFBZahl
        {
            get { return kinderFBZahl; }
            set
            {
                kinderFBZahl = value;
                Ausgabe();
            }
        }

        public decimal KinderFBBetrag
        {
            get { return kinderFBBetrag; }
            set
            {
                kinderFBBetrag = value;
                Ausgabe();
            }
        }

        public decimal BetreuFBZahl
        {
            get { return betreuFBZahl; }
            set
            {
                betreuFBZahl = value;
                Ausgabe();
            }
        }

        public decimal BetreuFBBetrag
        {
            get { return betreuFBBetrag; }
            set
            {
                betreuFBBetrag = value;
                Ausgabe();
            }
        }

        public int KindergeldZahl
        {
            get { return kindergeldZahl; }
            set
            {
                kindergeldZahl = value;
                Ausgabe();
            }
        }

        public decimal KindergeldBetrag
        {
            get { return kindergeldBetrag; }
            set
            {
                kindergeldBetrag = value;
                Ausgabe();
            }
        }

        public bool MitSolz
        {
            get { return mitSolz; }
            set
            {
                mitSolz = value;
                Ausgabe();
            }
        }

        public bool MitKiSt
        {
            get { return mitKiSt; }
            set
            {
                mitKiSt = value;
                Ausgabe();
            }
        }

        public Kirchensteuersatz KiStSatz
        {
            get { return kiStSatz; }
            set
            {
                kiStSatz = value;
                Ausgabe();
            }
        }

        #endregion

        #region Ausgabe

        /// <summary>
        /// Only the private Ausgabe writes these. Depending on the child benefit comparison,
        /// Einkommensteuer ends either as the full tariff tax or as Maßstabsteuer plus Kindergeld.
        /// </summary>
        public decimal Einkommensteuer { get; private set; }
        public decimal Solidaritätszuschlag { get; private set; }
        public decimal Kirchensteuer { get; private set; }
        public decimal SteuernGesamt { get; private set; }

        public decimal Durchschnittsbelastung { get; private set; }
        public decimal Grenzbelastung { get; private set; }

        public decimal Kinderfreibetrag { get; private set; }
        public decimal Betreuungsfreibetrag { get; private set; }
        public decimal BemessungsgrundlageMaßstabsteuer { get; private set; }
        public decimal Maßstabsteuer { get; private set; }

        public decimal EstVorAbzugKinderUndBetreuFB { get; private set; }
        public decimal DifferenzEinkommensteuer { get; private set; }
        public decimal Kindergeld { get; private set; }

        public string Info { get; private set; }

        /// <summary>
        /// Each Weiche call overwrites this object's result properties, so every value must be read
        /// before the next call.
        /// </summary>
        private Core.ESt.Tarifweiche weiche;

        #endregion

        public Einkommensteuerrechner()
            : this(new EinkommensteuerEingabe())
        {
        }

        public Einkommensteuerrechner(EinkommensteuerEingabe eingabe)
        {
            // The switch must exist before the first Ausgabe, because Ausgabe uses it immediately.
            weiche = new Core.ESt.Tarifweiche();
            Ausgabe(eingabe);
        }

        /// <summary>
        /// Copies all inputs into the fields directly and recomputes a single time. Going through
        /// the property setters would recompute after each one.
        /// </summary>
        public void Ausgabe(EinkommensteuerEingabe eingabe)
        {
            zvek = eingabe.ZvEk;
            jahr = eingabe.Jahr;
            tarif = eingabe.Tarif;

            kinderFBZahl = eingabe.KinderFBZahl;
            kinderFBBetrag = eingabe.KinderFBBetrag;
            betreuFBZahl = eingabe.BetreuFBZahl;
            betreuFBBetrag = eingabe.BetreuFBBetrag;
            kindergeldZahl = eingabe.KindergeldZahl;
            kindergeldBetrag = eingabe.KindergeldBetrag;

            mitSolz = eingabe.MitSolz;
            mitKiSt = eingabe.MitKiSt;
            kiStSatz = eingabe.KiStSatz;

            Ausgabe();
        }

        private void Ausgabe()
        {
            var parameter = EStParameterProvider.Parameter(jahr);

            // Freibeträge aus Betragsvorgabe oder Anzahl berechnen
            if (kinderFBBetrag != 0m)
            {
                Kinderfreibetrag = kinderFBBetrag;
            }
            else
            {
                // Monthly allowance times the child count times 12, rounded to whole units with
                // Math.Round's default to-even rule. Because the count is a decimal, a count of
                // 0.5 yields half the allowance.
                Kinderfreibetrag = Math.Round(parameter.KinderFB * kinderFBZahl * 12);
            }

            if (betreuFBBetrag != 0m)
            {
                Betreuungsfreibetrag = betreuFBBetrag;
            }
            else
            {
                Betreuungsfreibetrag = Math.Round(parameter.BetreuFB * betreuFBZahl * 12);
            }

            // Kindergeld
            if (kindergeldBetrag != 0m)
            {
                Kindergeld = kindergeldBetrag;
            }
            else
            {
                // Counts add per-child monthly rates: the first three children each have their own
                // rate, and every further child gets Kindergeld4. For example, a count of 5 yields
                // (K1 + K2 + K3 + 2 × K4) × 12. A count of zero or below leaves 0.
                Kindergeld = 0m;
                if (kindergeldZahl == 1)
                {
                    Kindergeld = parameter.Kindergeld1 * 12;
                }
                if (kindergeldZahl == 2)
                {
                    Kindergeld = (parameter.Kindergeld1 + parameter.Kindergeld2) * 12;
                }
                if (kindergeldZahl == 3)
                {
                    Kindergeld = (parameter.Kindergeld1 + parameter.Kindergeld2 + parameter.Kindergeld3) * 12;
                }
                if (kindergeldZahl >= 4)
                {
                    Kindergeld = (parameter.Kindergeld1 + parameter.Kindergeld2 + parameter.Kindergeld3 + (kindergeldZahl - 3) * parameter.Kindergeld4) * 12;
                }
                // In the count branch only, 2020, 2021 and 2022 add a fixed amount per child on
                // top. For example, 3 children in 2021 add 3 × 150 = 450.
                if (jahr == 2020)
                {
                    Kindergeld += kindergeldZahl * 300;
                }
                if (jahr == 2021)
                {
                    Kindergeld += kindergeldZahl * 150;
                }
                if (jahr == 2022)
                {
                    Kindergeld += kindergeldZahl * 100;
                }
            }

            // Einkommensteuer gesamt berechnen
            var erwerb = zvek / tarif.Splitting;
            // The income divided by Splitting gives the per-share amount, and the tax on it is
            // multiplied back. With Splitting 2, an income of 60000 is taxed as 30000 and the tax
            // doubled.
            weiche.Weiche(erwerb, jahr);
            this.Einkommensteuer = weiche.Einkommensteuer * tarif.Splitting;
            // Saved now because the second Weiche call below overwrites weiche.Grenzbelastung.
            // This is the marginal rate on the full income.
            var grenzbelastung = weiche.Grenzbelastung;

            EstVorAbzugKinderUndBetreuFB = this.Einkommensteuer;

            // Einkommensteuer ohne FB berechnen (Maßstabsteuer)
            BemessungsgrundlageMaßstabsteuer = Math.Max(zvek - Kinderfreibetrag - Betreuungsfreibetrag, 0m);
            // The base was clamped at zero just above, so allowances exceeding the income leave a
            // base of 0. This tax is rounded to whole units, while the full-income tax is not.
            var erwerbOhneFB = BemessungsgrundlageMaßstabsteuer / tarif.Splitting;
            weiche.Weiche(erwerbOhneFB, jahr);
            Maßstabsteuer = Math.Round(weiche.Einkommensteuer * tarif.Splitting);

            // Vergleich der Differenz mit Kindergeld
            DifferenzEinkommensteuer = EstVorAbzugKinderUndBetreuFB - Maßstabsteuer;

            // DifferenzEinkommensteuer is the tax saved by the allowances. Example: full tax 10000
            // and Maßstabsteuer 8000 save 2000; Kindergeld 3000 exceeds that, so 10000 stands,
            // while Kindergeld 1500 gives 8000 + 1500 = 9500. If both are equal, or the income is
            // zero, the full tax stays and Info stays empty.
            Info = string.Empty;
            if (zvek != 0m)
            {
                if (Kindergeld > DifferenzEinkommensteuer)
                {
                    this.Einkommensteuer = EstVorAbzugKinderUndBetreuFB;
                    Info = INFO_KINDERGELD_GRÖSSER;
                }
                if (Kindergeld < DifferenzEinkommensteuer)
                {
                    this.Einkommensteuer = Maßstabsteuer + Kindergeld;
                    Info = INFO_KINDERGELD_KLEINER;
                }
            }

            // Solidaritätszuschlag
            Solidaritätszuschlag = 0m;
            if (mitSolz)
            {
                var solzFB = parameter.SolidaritätszuschlagFB;
                // The surcharge is based on Maßstabsteuer, not on the final Einkommensteuer. The
                // cap factor is 11.9 from 2021 on and 20 before.
                var solzFaktor = Jahr >= 2021 ? 11.9m : 20m;

                Solidaritätszuschlag = Math.Round(Maßstabsteuer * parameter.SolidaritätszuschlagSatz, 2, MidpointRounding.AwayFromZero);
                // The surcharge is zero up to the limit solzFB times Splitting. Above the limit,
                // the rate result is capped at solzFaktor percent of the excess, truncated to
                // cents. Example with factor 11.9: an excess of 1000 gives Math.Floor(11900) / 100
                // = 119, so a rate result of 150 is cut to 119.
                if (Maßstabsteuer <= solzFB * tarif.Splitting)
                {
                    Solidaritätszuschlag = 0m;
                }

                var maßstabsteuerKappung = Math.Floor((Maßstabsteuer - solzFB * tarif.Splitting) * solzFaktor) / 100m;
                if (Solidaritätszuschlag > maßstabsteuerKappung)
                {
                    Solidaritätszuschlag = maßstabsteuerKappung;
                }
                // When Maßstabsteuer is at or below the limit, the cap is negative and would pull
                // the result below zero, so this clamp restores 0.
                if (Solidaritätszuschlag < 0m)
                {
                    Solidaritätszuschlag = 0m;
                }
            }

            // Kirchensteuer
            Kirchensteuer = 0m;
            if (mitKiSt)
            {
                // Church tax also uses Maßstabsteuer. Prozentsatz is applied directly as a factor,
                // as the 1m + Prozentsatz below relies on as well.
                Kirchensteuer = Math.Round(Maßstabsteuer * kiStSatz.Prozentsatz, 2, MidpointRounding.AwayFromZero);
            }

            SteuernGesamt = this.Einkommensteuer + Solidaritätszuschlag + Kirchensteuer;

            // Durchschnittssteuersatz
            Durchschnittsbelastung = 0m;
            // A zero income skips the division and leaves 0. The result is a fraction, not a
            // percentage.
            if (zvek != 0m)
            {
                Durchschnittsbelastung = SteuernGesamt / zvek;
            }

            // Grenzsteuersatz
            Grenzbelastung = weiche.Grenzbelastung;
            // The starting value is the marginal rate from the second Weiche run on the reduced
            // base. If the allowances save tax and child benefit wins, the full-income rate saved
            // earlier replaces it. Otherwise the child benefit per share of income is added in
            // percentage points.
            if (EstVorAbzugKinderUndBetreuFB > Maßstabsteuer)
            {
                if (Kindergeld > DifferenzEinkommensteuer)
                {
                    Grenzbelastung = grenzbelastung;
                }
                else
                {
                    Grenzbelastung += Kindergeld * 100 / tarif.Splitting / zvek;
                }
            }

            // Grenzbelastung is still in percent here. It is scaled by 1 plus the church tax
            // factor and the surcharge rate (the latter only when a surcharge is actually due),
            // then divided by 100. Example: 42 percent with church tax factor 0.08 and no
            // surcharge gives 1.08 × 42 / 100 = 0.4536.
            var nebensteuersatz = 1m;
            if (mitKiSt)
            {
                nebensteuersatz += kiStSatz.Prozentsatz;
            }
            if (mitSolz && Solidaritätszuschlag > 0m)
            {
                nebensteuersatz += parameter.SolidaritätszuschlagSatz;
            }
            Grenzbelastung = nebensteuersatz * Grenzbelastung / 100;
        }

        /// <summary>
        /// Info receives one of these texts from the comparison of child benefit against tax saving
        /// in Ausgabe.
        /// </summary>
        private const string INFO_KINDERGELD_GRÖSSER = "Der Kindergeldbetrag ist größer als die Steuerminderung durch Berücksichtigung von Kinderfreibetrag und Freibetrag für Betreuung und Erziehung oder Ausbildung.\nDie Einkommensteuer berechnet sich daher nach dem unverminderten zu versteuernden Einkommen.";

        private const string INFO_KINDERGELD_KLEINER = "Der Kindergeldbetrag ist geringer als die Steuerminderung durch Berücksichtigung von Kinderfreibetrag und Freibetrag für Betreuung und Erziehung oder Ausbildung.\nDie Einkommensteuer berechnet sich daher nach dem verminderten zu versteuernden Einkommen zuzüglich Kindergeld.";
    }
}
