/*
 * Computes the seizable and protected parts of a periodic wage from an LpfParameter table, a
 * payment-period index and the number of dependants. Inputs live in private fields. Each property
 * setter stores its value and reruns the private Ausgabe(), so every output property reflects the
 * latest input, while Ausgabe(LohnpfändungEingabe) loads all fields before a single run. The net
 * amount either comes straight from Arbeitseinkommen or is derived from gross pay by
 * BerechnungNettolohn. It is then capped, rounded down to the table's step, reduced by the
 * protected base and split into tenths. Two table-specific routines may then shift one cent of the
 * seizable share before the ZPO totals are combined.
 */
using KompaktRechner.Core.Pfändung;
using KompaktRechner.Domain;

using System;
using System.Linq;

namespace KompaktRechner.Rechner.Lohnpfändung
{
    public sealed class Lohnpfändungsrechner
    {
        public const string Name = "Lohnpfändungstabellen";

        private decimal arbeitseinkommen;
        private int anzahlPersonen;

        /// <summary>
        /// Every per-period array read from this table (Sockelbetrag, Erhöhungsbetrag1,
        /// Erhöhungsbetrag2, Höchstbetrag, Sprung) is indexed by lzz, so lzz must be a valid index
        /// into each of them, and a null table makes Ausgabe throw.
        /// </summary>
        private LpfParameter tabelle;
        private int lzz;

        /// <summary>
        /// True derives Nettolohn from Bruttolohn and the allowance fields below. False takes
        /// Arbeitseinkommen as entered and makes those fields add nothing to the totals.
        /// </summary>
        private bool mitBerechnungArbeitseinkommen;
        private decimal bruttolohn;
        private decimal mehrarbeitsvergütung;
        private decimal weihnachtsvergütung;
        private decimal maxBruttoEk;
        private decimal urlaubsgeld;
        private decimal sonstigeAnteile;
        private decimal gesetzlicheAbzüge;

        /// <summary>
        /// Setting several inputs one after another recalculates after each assignment, using
        /// intermediate combinations; Ausgabe(LohnpfändungEingabe) changes many values in one run.
        /// </summary>
        public decimal Arbeitseinkommen
        {
            get => arbeitseinkommen;
            set { arbeitseinkommen = value; Ausgabe(); }
        }

        public int AnzahlPersonen
        {
            get => anzahlPersonen;
            set { anzahlPersonen = value; Ausgabe(); }
        }

        public LpfParameter Tabelle
        {
            get => tabelle;
            set { tabelle = value; Ausgabe(); }
        }

        public int LZZ
        {
            get => lzz;
            set { lzz = value; Ausgabe(); }
        }

        public bool MitBerechnungArbeitseinkommen
        {
            get => mitBerechnungArbeitseinkommen;
            set { mitBerechnungArbeitseinkommen = value; Ausgabe(); }
        }

        public decimal Bruttolohn
        {
            get => bruttolohn;
            set { bruttolohn = value; Ausgabe(); }
        }

        public decimal Mehrarbeitsvergütung
        {
            get => mehrarbeitsvergütung;
            set { mehrarbeitsvergütung = value; Ausgabe(); }
        }

        public decimal Weihnachtsvergütung
        {
            get => weihnachtsvergütung;
            set { weihnachtsvergütung = value; Ausgabe(); }
        }

        public decimal MaxBruttoEK
        {
            get => maxBruttoEk;
            set { maxBruttoEk = value; Ausgabe(); }
        }

        public decimal Urlaubsgeld
        {
            get => urlaubsgeld;
            set { urlaubsgeld = value; Ausgabe(); }
        }

        public decimal SonstigeAnteile
        {
            get => sonstigeAnteile;
            set { sonstigeAnteile = value; Ausgabe(); }
        }

        public decimal GesetzlicheAbzüge
        {
            get => gesetzlicheAbzüge;
            set { gesetzlicheAbzüge = value; Ausgabe(); }
        }

        /// <summary>
        /// Christmas bonus actually deducted in gross mode, capped in BerechnungNettolohn. It is
        /// only assigned there, so with MitBerechnungArbeitseinkommen false it keeps the last
        /// gross-mode value, or 0 if there was none.
        /// </summary>
        public decimal WeihnachtsvergütungMax { get; private set; }

        // Output
        public decimal Freibetrag1 { get; private set; }
        public decimal Nettolohn { get; private set; }
        public decimal Höchstbetrag { get; private set; }
        /// <summary>
        /// Part of Nettolohn above Höchstbetrag, never negative; it counts in full toward
        /// Pfändbar850ZPO.
        /// </summary>
        public decimal ÜbersteigenderBetrag { get; private set; }
        /// <summary>
        /// Nettolohn or Höchstbetrag, whichever is lower, rounded down to a multiple of the table's
        /// Sprung; AbrundUnpfändbar is the cut-off remainder and stays protected.
        /// </summary>
        public decimal AbrundBetrag { get; private set; }
        public decimal AbrundUnpfändbar { get; private set; }
        public decimal VerbleibenderBetrag { get; private set; }
        public int AnteilUnpfändbar { get; private set; }
        public decimal AnteilUnpfändbarBetrag { get; private set; }
        public decimal AnteilPfändbarBetrag { get; private set; }

        // Änderungsanweisung 10. Pfändungsfreigrenzen-BekanntmachungAnlage sowie bei Berücksichtigung
        // zusätzlicher Arbeitseinkommen (Mehrarbeitsvergütungen, Weihnachtsvergütungen, 
        // Urlaubsgelder, sonstige nach § 850a ZPO unpfändbare Bezüge)
        public decimal PfändbarGesamt { get; private set; }
        public decimal UnpfändbarGesamt { get; private set; }
        public decimal Unpfändbar850ZPO { get; private set; }
        public decimal Pfändbar850ZPO { get; private set; }

        /// <summary>
        /// Runs a full calculation with default input, so the default table's arrays must hold
        /// index 0.
        /// </summary>
        public Lohnpfändungsrechner() : this(new LohnpfändungEingabe()) { }

        public Lohnpfändungsrechner(LohnpfändungEingabe eingabe)
        {
            Ausgabe(eingabe);
        }

        public void Ausgabe(LohnpfändungEingabe eingabe)
        {
            arbeitseinkommen = eingabe.Arbeitseinkommen;
            bruttolohn = eingabe.Bruttolohn;
            mehrarbeitsvergütung = eingabe.Mehrarbeitsvergütung;
            weihnachtsvergütung = eingabe.Weihnachtsvergütung;
            maxBruttoEk = eingabe.MaxBruttoEK;
            urlaubsgeld = eingabe.Urlaubsgeld;
            sonstigeAnteile = eingabe.SonstigeAnteile;
            gesetzlicheAbzüge = eingabe.GesetzlicheAbzüge;
            anzahlPersonen = eingabe.AnzahlPersonen;
            lzz = eingabe.LZZ;
            tabelle = eingabe.Tabelle;
            mitBerechnungArbeitseinkommen = eingabe.MitBerechnungArbeitseinkommen;

            Ausgabe();
        }

        private void Ausgabe()
        {
            // i becomes 1 when there is at least one dependant, and a counts further dependants up
            // to the fifth; with 0 persons both stay 0. Example: 7 persons gives i = 1 and a = 4.
            int i = AnzahlPersonen;
            int a = 0;

            if (i > 0)
            {
                i = 1;
                a = Math.Min(AnzahlPersonen, 5) - 1;
            }

            // The protected base is the table base amount plus Erhöhungsbetrag1 for the first
            // dependant plus Erhöhungsbetrag2 for each further one up to the fifth. Example: 3
            // persons gives i = 1 and a = 2.
            Freibetrag1 = Math.Round(tabelle.Sockelbetrag[lzz] + i * tabelle.Erhöhungsbetrag1[lzz] + a * tabelle.Erhöhungsbetrag2[lzz], 2, MidpointRounding.AwayFromZero);

            if (mitBerechnungArbeitseinkommen)
            {
                Nettolohn = BerechnungNettolohn();
            }
            else
            {
                Nettolohn = arbeitseinkommen;
            }

            Höchstbetrag = tabelle.Höchstbetrag[lzz];

            // Income above the ceiling; the clamp to 0 makes a net below Höchstbetrag add nothing
            // here.
            ÜbersteigenderBetrag = Math.Round(Nettolohn - Höchstbetrag, 2, MidpointRounding.AwayFromZero);
            if (ÜbersteigenderBetrag < 0) ÜbersteigenderBetrag = 0;

            // Above the ceiling only Höchstbetrag is rounded, so the tenths never work on more
            // than the capped amount. Example: Sprung 10 and Nettolohn 1234.56 give AbrundBetrag
            // 1230.00 and AbrundUnpfändbar 4.56. A Sprung of 0 throws DivideByZeroException.
            if (Nettolohn <= Höchstbetrag)
            {
                // Ermittlung des unpfändbaren und verbleibenden Betrages
                AbrundBetrag = Math.Round(Math.Floor(Nettolohn / tabelle.Sprung[LZZ]) * tabelle.Sprung[LZZ], 2, MidpointRounding.AwayFromZero);
                AbrundUnpfändbar = Math.Round(Nettolohn - AbrundBetrag, 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                AbrundBetrag = Math.Round(Math.Floor(Höchstbetrag / tabelle.Sprung[LZZ]) * tabelle.Sprung[LZZ], 2, MidpointRounding.AwayFromZero);
                AbrundUnpfändbar = Math.Round(Höchstbetrag - AbrundBetrag, 2, MidpointRounding.AwayFromZero);
            }

            // Clamped at 0 when the rounded amount does not reach the protected base, so both
            // tenth shares then become 0.
            VerbleibenderBetrag = Math.Round(AbrundBetrag - Freibetrag1, 2, MidpointRounding.AwayFromZero);

            if (VerbleibenderBetrag < 0) VerbleibenderBetrag = 0;

            // Protected tenths of the remainder: 3, plus 2 for the first dependant, plus 1 for
            // each further one up to the fifth. Example: 3 persons gives 3 + 2 + 2 = 7, so 3/10 is
            // seizable.
            AnteilUnpfändbar = 3 + (i * 2) + a;

            // Example: VerbleibenderBetrag 500.00 and AnteilUnpfändbar 7 give 500 * 3 / 10 =
            // 150.00.
            AnteilPfändbarBetrag = Math.Round(VerbleibenderBetrag * (10 - AnteilUnpfändbar) / 10, 2, MidpointRounding.AwayFromZero);

            // Both routines may move one cent on AnteilPfändbarBetrag. They must run before
            // AnteilUnpfändbarBetrag is derived, so that the cent comes out of or goes into the
            // protected share and the two shares still add up to VerbleibenderBetrag.
            Patch2019();

            Patch2022();
                        
            AnteilUnpfändbarBetrag = Math.Round(VerbleibenderBetrag - AnteilPfändbarBetrag, 2, MidpointRounding.AwayFromZero);

            // Seizable under the table: everything above the ceiling plus the seizable tenths.
            Pfändbar850ZPO = Math.Round(ÜbersteigenderBetrag + AnteilPfändbarBetrag, 2);
            // When AbrundBetrag is at least Freibetrag1, Pfändbar850ZPO plus Unpfändbar850ZPO
            // equals Nettolohn. Otherwise the full Freibetrag1 is still added, and the sum exceeds
            // Nettolohn.
            Unpfändbar850ZPO = Math.Round(Freibetrag1 + AnteilUnpfändbarBetrag + AbrundUnpfändbar, 2);

            // In gross mode, unless the net was clamped at 0, Bruttolohn minus Nettolohn is half
            // the Mehrarbeitsvergütung plus WeihnachtsvergütungMax, Urlaubsgeld, SonstigeAnteile
            // and GesetzlicheAbzüge. This value is therefore the other half of the overtime pay
            // plus the Christmas bonus above its cap. Example: Mehrarbeitsvergütung 300 and
            // Weihnachtsvergütung 800 capped at 500 give 150 + 300 = 450.
            decimal tmpZulageZPO = mitBerechnungArbeitseinkommen ? mehrarbeitsvergütung + weihnachtsvergütung + urlaubsgeld + sonstigeAnteile + gesetzlicheAbzüge - (bruttolohn - Nettolohn) : 0;
            // Everything BerechnungNettolohn deducted from gross pay is added to the protected
            // total; both temporaries are 0 when the net is entered directly.
            decimal tmpUnpfändbarBetrag = mitBerechnungArbeitseinkommen ? bruttolohn - Nettolohn : 0;

            PfändbarGesamt = Pfändbar850ZPO + tmpZulageZPO;
            UnpfändbarGesamt = Unpfändbar850ZPO + tmpUnpfändbarBetrag;
        }

        /// <summary>
        /// Acts only on the table whose Gültigkeit matches the compared text exactly, and only when
        /// a seizable share exists. For LZZ 2 it takes one cent off for 0, 1, 3, or five or more
        /// persons, and leaves 2 and 4 persons unchanged.
        /// </summary>
        private void Patch2019()
        {
            if (Tabelle.Gültigkeit != "1.7.2019 bis 30.6.2021")
            {
                return;
            }

            if (AnteilPfändbarBetrag == 0)
            {
                return;
            }

            if (LZZ == 2)
            {
                if (AnzahlPersonen == 0)
                {
                    AnteilPfändbarBetrag -= 0.01M;
                    return;
                }

                if (AnzahlPersonen == 1)
                {
                    AnteilPfändbarBetrag -= 0.01M;
                    return;
                }

                if (AnzahlPersonen == 3)
                {
                    AnteilPfändbarBetrag -= 0.01M;
                    return;
                }

                if (AnzahlPersonen >= 5)
                {
                    AnteilPfändbarBetrag -= 0.01M;
                    return;
                }
            }
        }

        /// <summary>
        /// Same pattern for another table text: for LZZ 0 and 1 to 3 persons it adds one cent, and
        /// any other period, person count or table leaves the amount as computed.
        /// </summary>
        private void Patch2022()
        {
            if (Tabelle.Gültigkeit != "1.7.2022 bis 30.6.2023")
            {
                return;
            }

            if (AnteilPfändbarBetrag == 0)
            {
                return;
            }

            if (LZZ == 0)
            {
                if (AnzahlPersonen == 1)
                {
                    AnteilPfändbarBetrag += 0.01M;
                    return;
                }

                if (AnzahlPersonen == 2)
                {
                    AnteilPfändbarBetrag += 0.01M;
                    return;
                }

                if (AnzahlPersonen == 3)
                {
                    AnteilPfändbarBetrag += 0.01M;
                    return;
                }
            }
        }

        /// <summary>
        /// Derives the net amount from gross pay and caps the Christmas bonus as a side effect. The
        /// cap is half of MaxBruttoEK, limited to the table's MaximaleWeihnachtsvergütung, and only
        /// the bonus up to that cap is deducted. Example: MaxBruttoEK 3000 gives a cap of 1500
        /// unless the table limit is lower.
        /// </summary>
        private decimal BerechnungNettolohn()
        {
            // Weihnachtsvergütung
            decimal tmpMaxWeihnachtsvergütung = maxBruttoEk / 2;

            if (tmpMaxWeihnachtsvergütung > tabelle.MaximaleWeihnachtsvergütung)
            {
                tmpMaxWeihnachtsvergütung = tabelle.MaximaleWeihnachtsvergütung;
            }

            WeihnachtsvergütungMax = weihnachtsvergütung;

            if (WeihnachtsvergütungMax > tmpMaxWeihnachtsvergütung)
            {
                WeihnachtsvergütungMax = tmpMaxWeihnachtsvergütung;
            }

            // Only half the overtime pay is deducted, rounded half away from zero to cents; for
            // example, 300.01 gives 150.01.
            decimal tmpMehrarbeitsvergütung = Math.Round(mehrarbeitsvergütung / 2, 2, MidpointRounding.AwayFromZero);

            // Clamped at 0 when the deductions exceed Bruttolohn.
            return Math.Max(0, bruttolohn
                    - tmpMehrarbeitsvergütung
                    - WeihnachtsvergütungMax
                    - urlaubsgeld
                    - sonstigeAnteile
                    - gesetzlicheAbzüge);
        }
    }

    /// <summary>
    /// Input record. A new instance starts with the first entry of
    /// LpfParameterProvider.Parameter(), period index 0, no dependants, and the net taken directly
    /// from Arbeitseinkommen.
    /// </summary>
    public sealed class LohnpfändungEingabe
    {
        // https://www.gesetze-im-internet.de/zpo/BJNR005330950.html#BJNR005330950BJNG008700377

        public decimal Arbeitseinkommen { get; set; }
        public int AnzahlPersonen { get; set; } = 0;
        public LpfParameter Tabelle { get; set; } = LpfParameterProvider.Parameter().First();
        public int LZZ { get; set; } = 0;
        public bool MitBerechnungArbeitseinkommen { get; set; } = false;

        // ZPO 850a Begin
        public decimal Bruttolohn { get; set; } = 0;
        public decimal Mehrarbeitsvergütung { get; set; } = 0;
        public decimal Weihnachtsvergütung { get; set; } = 0;
        public decimal MaxBruttoEK { get; set; } = 0;
        public decimal Urlaubsgeld { get; set; } = 0;
        public decimal SonstigeAnteile { get; set; } = 0;
        public decimal GesetzlicheAbzüge { get; set; } = 0;
        // ZPO 850a End
    }
}
