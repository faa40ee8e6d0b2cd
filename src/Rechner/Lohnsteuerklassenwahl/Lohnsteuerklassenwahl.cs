/*
 * Computes each spouse's tax per payment period under classes III, IV, IV without allowance and V
 * through one shared PAP calculator. It then derives the factor F from annual class IV runs and an
 * income tax result from Tarifweiche. Inputs sit in private fields: every property setter stores
 * its value and reruns the private Ausgabe(), while Ausgabe(LohnsteuerklassenwahlEingabe) loads
 * all fields before one run, including the year, which has no setter of its own. Ausgabe builds a
 * PAPEingabe per spouse, reads the class amounts through WertErmitteln, annualises for the factor,
 * scales the IV-without-allowance amounts by F and sums the pairings. The three amount arrays are
 * allocated once and refilled in place, while GünstigsteKombination is replaced on every run.
 */
using KompaktRechner.Core.ESt;
using KompaktRechner.Core.LSt;
using KompaktRechner.Domain;

using System;

namespace KompaktRechner.Rechner.Lohnsteuerklassenwahl
{

    /// <summary>
    /// Compares a married couple's combined tax under the pairings IV/IV, III/V, V/III and IV/IV
    /// with factor, and names the cheapest in GünstigsteKombination. Each input setter recomputes
    /// everything immediately.
    /// </summary>
    public sealed class Lohnsteuerklassenwahl
    {
        public const string Name = "Lohnsteuerklassenwahl";

        /// <summary>
        /// Indexes into Steuerbeträge1 and Steuerbeträge2, one slot per class read for a single
        /// spouse.
        /// </summary>
        public const int III = 0;
        public const int IV = 1;
        public const int IVFaktor = 2;
        public const int V = 3;

        /// <summary>
        /// Indexes into SteuerbeträgeSumme; this set differs from the class indexes above, so the
        /// two must not be mixed.
        /// </summary>
        public const int IVIV = 0;
        public const int IIIV = 1;
        public const int VIII = 2;
        public const int IVIVFaktor = 3;

        private LZZ lzz;
        private bool nurLSt;

        // Daten Ehegatte 1
        private int jahr;
        private Bundesland bundesland1;
        private decimal bruttolohn1;
        private decimal freibetrag1;
        private decimal hinzurechnungsbetrag1;
        private bool rv_gesetzlich1;
        private int pkv1;
        private decimal pkpv1;
        private Pflegeversicherung pflegeversicherung1;
        private decimal zkf1;
        private Kirchensteuersatz kistsatz1;
        private decimal kvz1;

        // Daten Ehegatte 2
        private Bundesland bundesland2;
        private decimal bruttolohn2;
        private decimal freibetrag2;
        private decimal hinzurechnungsbetrag2;
        private bool rv_gesetzlich2;
        private int pkv2;
        private decimal pkpv2;
        private Pflegeversicherung pflegeversicherung2;
        private decimal zkf2;
        private Kirchensteuersatz kistsatz2;
        private decimal kvz2;

        /// <summary>
        /// Income tax lookup used only for the factor; its Einkommensteuer is read right after
        /// Weiche is called.
        /// </summary>
        private Tarifweiche weiche;

        public bool NurLSt
        {
            get => nurLSt;
            set { nurLSt = value; Ausgabe(); }
        }

        public LZZ Lzz
        {
            get => lzz;
            set { lzz = value; Ausgabe(); }
        }

        public Bundesland Bundesland1
        {
            get => bundesland1;
            set { bundesland1 = value; Ausgabe(); }
        }

        public decimal Bruttolohn1
        {
            get => bruttolohn1;
            set { bruttolohn1 = value; Ausgabe(); }
        }

        public decimal Freibetrag1
        {
            get => freibetrag1;
            set { freibetrag1 = value; Ausgabe(); }
        }

        public decimal Hinzurechnungsbetrag1
        {
            get => hinzurechnungsbetrag1;
            set { hinzurechnungsbetrag1 = value; Ausgabe(); }
        }

        public bool RVGesetzlich1
        {
            get => rv_gesetzlich1;
            set { rv_gesetzlich1 = value; Ausgabe(); }
        }

        public int PKV1
        {
            get => pkv1;
            set { pkv1 = value; Ausgabe(); }
        }

        public decimal PKPV1
        {
            get => pkpv1;
            set { pkpv1 = value; Ausgabe(); }
        }

        public Pflegeversicherung Pflegeversicherung1
        {
            get => pflegeversicherung1;
            set { pflegeversicherung1 = value; Ausgabe(); }
        }

        public decimal KVZ1
        {
            get => kvz1;
            set { kvz1 = value; Ausgabe(); }
        }

        public decimal ZKF1
        {
            get => zkf1;
            set { zkf1 = value; Ausgabe(); }
        }

        public Kirchensteuersatz KiStSatz1
        {
            get => kistsatz1;
            set { kistsatz1 = value; Ausgabe(); }
        }

        public Bundesland Bundesland2
        {
            get => bundesland2;
            set { bundesland2 = value; Ausgabe(); }
        }

        public decimal Bruttolohn2
        {
            get => bruttolohn2;
            set { bruttolohn2 = value; Ausgabe(); }
        }

        public decimal Freibetrag2
        {
            get => freibetrag2;
            set { freibetrag2 = value; Ausgabe(); }
        }

        public decimal Hinzurechnungsbetrag2
        {
            get => hinzurechnungsbetrag2;
            set { hinzurechnungsbetrag2 = value; Ausgabe(); }
        }

        public bool RVGesetzlich2
        {
            get => rv_gesetzlich2;
            set { rv_gesetzlich2 = value; Ausgabe(); }
        }

        public int PKV2
        {
            get => pkv2;
            set { pkv2 = value; Ausgabe(); }
        }

        public decimal PKPV2
        {
            get => pkpv2;
            set { pkpv2 = value; Ausgabe(); }
        }

        public Pflegeversicherung Pflegeversicherung2
        {
            get => pflegeversicherung2;
            set { pflegeversicherung2 = value; Ausgabe(); }
        }

        public decimal KVZ2
        {
            get => kvz2;
            set { kvz2 = value; Ausgabe(); }
        }

        public decimal ZKF2
        {
            get => zkf2;
            set { zkf2 = value; Ausgabe(); }
        }

        public Kirchensteuersatz KiStSatz2
        {
            get => kistsatz2;
            set { kistsatz2 = value; Ausgabe(); }
        }

        /// <summary>
        /// Factor for class IV with factor, truncated to three decimals and at most 1; it is 1 when
        /// the summed annual class IV amount is not positive.
        /// </summary>
        public decimal F { get; private set; }

        /// <summary>
        /// These arrays keep their identity across runs, so a caller holding one sees the values of
        /// the latest recalculation.
        /// </summary>
        public decimal[] Steuerbeträge1 { get; private set; }
        public decimal[] Steuerbeträge2 { get; private set; }
        public decimal[] SteuerbeträgeSumme { get; private set; }

        /// <summary>
        /// Two labels, spouse 1 then spouse 2; both are empty when no pairing is strictly cheaper
        /// than the two others compared.
        /// </summary>
        public string[] GünstigsteKombination { get; private set; }

        public Lohnsteuerklassenwahl() : this(new LohnsteuerklassenwahlEingabe()) { }

        public Lohnsteuerklassenwahl(LohnsteuerklassenwahlEingabe eingabe)
        {
            // Allocated before the first Ausgabe call, which writes into them by index, and weiche
            // must exist before Ausgabe calls it.
            Steuerbeträge1 = new decimal[4];
            Steuerbeträge2 = new decimal[4];
            SteuerbeträgeSumme = new decimal[4];
            GünstigsteKombination = new string[] { string.Empty, string.Empty };
            weiche = new Tarifweiche();

            Ausgabe(eingabe);
        }

        public void Ausgabe(LohnsteuerklassenwahlEingabe eingabe)
        {
            lzz = eingabe.LZZ;
            nurLSt = eingabe.NurLSt;
            jahr = eingabe.Jahr;
            bundesland1 = eingabe.Bundesland1;
            bruttolohn1 = eingabe.Bruttolohn1;
            freibetrag1 = eingabe.Freibetrag1;
            hinzurechnungsbetrag1 = eingabe.Hinzurechnungsbetrag1;
            rv_gesetzlich1 = eingabe.RVGesetzlich1;
            pkv1 = eingabe.PKV1;
            pkpv1 = eingabe.PKPV1;
            pflegeversicherung1 = eingabe.Pflegeversicherung1;
            zkf1 = eingabe.ZKF1;
            kistsatz1 = eingabe.KiStSatz1;
            kvz1 = eingabe.KVZ1;
            bundesland2 = eingabe.Bundesland2;
            bruttolohn2 = eingabe.Bruttolohn2;
            freibetrag2 = eingabe.Freibetrag2;
            hinzurechnungsbetrag2 = eingabe.Hinzurechnungsbetrag2;
            rv_gesetzlich2 = eingabe.RVGesetzlich2;
            pkv2 = eingabe.PKV2;
            pkpv2 = eingabe.PKPV2;
            pflegeversicherung2 = eingabe.Pflegeversicherung2;
            zkf2 = eingabe.ZKF2;
            kistsatz2 = eingabe.KiStSatz2;
            kvz2 = eingabe.KVZ2;

            Ausgabe();
        }

        /// <summary>
        /// Every run rebuilds both PAPEingabe objects from the fields, so no input state carries
        /// over between runs.
        /// </summary>
        private void Ausgabe()
        {
            // Amounts go in multiplied by 100, and WertErmitteln divides the results by 100 again.
            PAPEingabe eingabe = new()
            {
                LZZ = lzz.Lzz,
                R = 1,
                PVS = bundesland1.PVS,
                RE4 = bruttolohn1 * 100,
                LZZFREIB = freibetrag1 * 100,
                LZZHINZU = hinzurechnungsbetrag1 * 100
            };

            // KRV is 0 or 1 for statutory pension insurance, depending on whether bundesland1.Ost
            // is 0, and 2 without statutory pension insurance.
            if (RVGesetzlich1)
            {
                if (bundesland1.Ost == 0)
                {
                    eingabe.KRV = 0;
                }
                else
                {
                    eingabe.KRV = 1;
                }
            }
            else
            {
                eingabe.KRV = 2;
            }

            eingabe.PKV = pkv1;

            // PKPV is passed only when PKV is nonzero; otherwise any entered PKPV1 is ignored.
            if (pkv1 == 0)
            {
                eingabe.PKPV = 0;
            }
            else
            {
                eingabe.PKPV = pkpv1 * 100;
            }

            SetzeParameterPflegeversicherung(eingabe, pflegeversicherung1);

            eingabe.KVZ = kvz1;
            eingabe.ZKF = zkf1;

            // One PAP instance, selected by year, serves every read for both spouses in this run.
            PAP pap = PAP.LStWeiche(jahr, 0);

            // AF 0 and F 1 keep the class reads free of a factor; this class applies F itself
            // afterwards.
            eingabe.AF = 0;
            eingabe.F = 1.0M;

            // Order matters because pap is reused between reads. IVFaktor is class IV with the
            // allowance cleared and is scaled by F later. LZZFREIB is restored before class V is
            // read.
            eingabe.STKL = StKl.III.Wert;
            pap.LST(eingabe);
            Steuerbeträge1[III] = WertErmitteln(pap, 1);
            pap.STKL = StKl.IV.Wert;
            Steuerbeträge1[IV] = WertErmitteln(pap, 1);
            pap.LZZFREIB = 0;
            Steuerbeträge1[IVFaktor] = WertErmitteln(pap, 1);
            pap.STKL = StKl.V.Wert;
            pap.LZZFREIB = freibetrag1 * 100;
            Steuerbeträge1[V] = WertErmitteln(pap, 1);
            // ZKF is cleared so that the annual class IV run below ignores the child count; ZKF1
            // still counted for the class reads above.
            eingabe.ZKF = 0;


            // Reconfigures the same eingabe for the factor run: class IV, no allowance, yearly
            // period.
            eingabe.STKL = StKl.IV.Wert;
            eingabe.LZZFREIB = 0;
            eingabe.LZZ = LZZ.Jahr.Lzz;

            // Only LZZ.Monat is scaled by 12; for any other period, RE4 and LZZHINZU pass through
            // unchanged.
            if (lzz == LZZ.Monat)
            {
                eingabe.RE4 = eingabe.RE4 * 12;
                eingabe.LZZHINZU = eingabe.LZZHINZU * 12;
            }

            pap.LST(eingabe);

            // ZVE starts as spouse 1's floored annual LSTLZZ and later gets spouse 2's added; it
            // is the divisor for F. F2 collects, per spouse, ZVEFAKTOR times 100 minus the
            // allowance times 100, annualised by the same Monat rule.
            decimal ZVE = Math.Floor(pap.LSTLZZ);
            decimal tmpfreibetrag = lzz == LZZ.Monat ? freibetrag1 * 12 : freibetrag1;
            decimal F2 = pap.ZVEFAKTOR * 100 - (tmpfreibetrag * 100);

            // Spouse 2 repeats spouse 1's steps with its own fields on the same pap instance.
            PAPEingabe eingabe2 = new PAPEingabe
            {
                LZZ = lzz.Lzz,
                R = 1,
                PVS = bundesland2.PVS,
                RE4 = bruttolohn2 * 100,
                LZZFREIB = freibetrag2 * 100,
                LZZHINZU = hinzurechnungsbetrag2 * 100
            };

            if (RVGesetzlich2)
            {
                if (bundesland2.Ost == 0)
                {
                    eingabe2.KRV = 0;
                }
                else
                {
                    eingabe2.KRV = 1;
                }
            }
            else
            {
                eingabe2.KRV = 2;
            }

            eingabe2.PKV = pkv2;

            if (pkv2 == 0)
            {
                eingabe2.PKPV = 0;
            }
            else
            {
                eingabe2.PKPV = pkpv2 * 100;
            }

            SetzeParameterPflegeversicherung(eingabe2, pflegeversicherung2);

            eingabe2.KVZ = kvz2;
            eingabe2.ZKF = zkf2;

            eingabe2.STKL = StKl.III.Wert;
            pap.LST(eingabe2);
            Steuerbeträge2[III] = WertErmitteln(pap, 2);
            pap.STKL = StKl.IV.Wert;
            Steuerbeträge2[IV] = WertErmitteln(pap, 2);
            pap.LZZFREIB = 0;
            Steuerbeträge2[IVFaktor] = WertErmitteln(pap, 2);
            pap.STKL = StKl.V.Wert;
            pap.LZZFREIB = freibetrag2 * 100;
            Steuerbeträge2[V] = WertErmitteln(pap, 2);

            eingabe2.ZKF = 0;
            eingabe2.AF = 0;
            eingabe2.STKL = StKl.IV.Wert;
            eingabe2.LZZFREIB = 0;
            eingabe2.LZZ = LZZ.Jahr.Lzz;

            if (lzz == LZZ.Monat)
            {
                eingabe2.RE4 = eingabe2.RE4 * 12;
                eingabe2.LZZHINZU = eingabe2.LZZHINZU * 12;
            }

            pap.LST(eingabe2);

            ZVE += Math.Floor(pap.LSTLZZ);
            tmpfreibetrag = lzz == LZZ.Monat ? freibetrag2 * 12 : freibetrag2;
            F2 += (pap.ZVEFAKTOR * 100) - (tmpfreibetrag * 100);
            // Half of the combined F2 is passed, and the resulting Einkommensteuer is used
            // straight away for F.
            weiche.Weiche(F2 / 200, jahr);

            // Example: Einkommensteuer 5000 and ZVE 1100000 give floor(5000 * 200 * 1000 /
            // 1100000) = 909, so F = 0.909; a quotient above 1000 is capped at F = 1. A ZVE of 0
            // or less skips the division and sets F to 1.
            if (ZVE > 0)
            {
                F = Math.Min(Math.Floor((weiche.Einkommensteuer * 200 * 1000) / ZVE) / 1000, 1);
            }
            else
            {
                F = 1;
            }

            // Only the IVFaktor slots are scaled, rounded half away from zero to cents; the other
            // three slots stay as read.
            Steuerbeträge1[IVFaktor] = Math.Round(Steuerbeträge1[IVFaktor] * F, 2, MidpointRounding.AwayFromZero);
            Steuerbeträge2[IVFaktor] = Math.Round(Steuerbeträge2[IVFaktor] * F, 2, MidpointRounding.AwayFromZero);


            // Pairings as spouse 1 / spouse 2; IVIVFaktor is IV with factor on both sides.
            SteuerbeträgeSumme[IVIV] = Steuerbeträge1[IV] + Steuerbeträge2[IV];
            SteuerbeträgeSumme[IIIV] = Steuerbeträge1[III] + Steuerbeträge2[V];
            SteuerbeträgeSumme[VIII] = Steuerbeträge1[V] + Steuerbeträge2[III];
            SteuerbeträgeSumme[IVIVFaktor] = Steuerbeträge1[IVFaktor] + Steuerbeträge2[IVFaktor];

            // Reset so that a tie, where no branch below returns, leaves both labels empty.
            GünstigsteKombination = new string[] { string.Empty, string.Empty };

            // F is at most 1, so this splits the cases: below 1 the factor pairing is compared
            // instead of plain IV/IV, and at 1 plain IV/IV is compared. Each test needs a sum
            // strictly below both others.
            if (F < 1)
            {
                if (SteuerbeträgeSumme[IIIV] < SteuerbeträgeSumme[VIII] && SteuerbeträgeSumme[IIIV] < SteuerbeträgeSumme[IVIVFaktor])
                {
                    GünstigsteKombination[0] = "StKl III";
                    GünstigsteKombination[1] = "StKl V";
                    return;
                }

                if (SteuerbeträgeSumme[VIII] < SteuerbeträgeSumme[IIIV] && SteuerbeträgeSumme[VIII] < SteuerbeträgeSumme[IVIVFaktor])
                {
                    GünstigsteKombination[0] = "StKl V";
                    GünstigsteKombination[1] = "StKl III";
                    return;
                }

                if (SteuerbeträgeSumme[IVIVFaktor] < SteuerbeträgeSumme[IIIV] && SteuerbeträgeSumme[IVIVFaktor] < SteuerbeträgeSumme[VIII])
                {
                    GünstigsteKombination[0] = "StKl IV - Faktor";
                    GünstigsteKombination[1] = "StKl IV - Faktor";
                    return;
                }
            }
            else
            {
                if (SteuerbeträgeSumme[IIIV] < SteuerbeträgeSumme[VIII] && SteuerbeträgeSumme[IIIV] < SteuerbeträgeSumme[IVIV])
                {
                    GünstigsteKombination[0] = "StKl III";
                    GünstigsteKombination[1] = "StKl V";
                    return;
                }

                if (SteuerbeträgeSumme[VIII] < SteuerbeträgeSumme[IIIV] && SteuerbeträgeSumme[VIII] < SteuerbeträgeSumme[IVIV])
                {
                    GünstigsteKombination[0] = "StKl V";
                    GünstigsteKombination[1] = "StKl III";
                    return;
                }

                if (SteuerbeträgeSumme[IVIV] < SteuerbeträgeSumme[IIIV] && SteuerbeträgeSumme[IVIV] < SteuerbeträgeSumme[VIII])
                {
                    GünstigsteKombination[0] = "StKl IV";
                    GünstigsteKombination[1] = "StKl IV";
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the current pap results for one spouse in euros. With nurLSt only LSTLZZ is used,
        /// divided by 100 without truncation. Otherwise LSTLZZ, SOLZLZZ and BK times the spouse's
        /// church tax Prozentsatz are added, floored, then divided by 100; for example, a sum of
        /// 27000.6 gives 270.00. Any ehegatte other than 2 uses spouse 1's rate.
        /// </summary>
        private decimal WertErmitteln(PAP pap, int ehegatte)
        {
            decimal tmpProzentsatz = kistsatz1.Prozentsatz;

            if (ehegatte == 2)
            {
                tmpProzentsatz = kistsatz2.Prozentsatz;
            }

            if (nurLSt)
            {
                return pap.LSTLZZ / 100;
            }
            else
            {
                return Math.Floor(pap.LSTLZZ + pap.SOLZLZZ + pap.BK * tmpProzentsatz) / 100;
            }
        }

        /// <summary>
        /// Maps the care insurance choice onto PVZ and PVA. MIT_ZUSCHLAG_FÜR_KINDERLOSE sets only
        /// PVZ, leaving PVA at whatever the fresh PAPEingabe starts with, and a value not listed
        /// leaves both unchanged.
        /// </summary>
        private void SetzeParameterPflegeversicherung(PAPEingabe eingabe, Pflegeversicherung pflegeversicherung)
        {
            switch (pflegeversicherung)
            {
                case Pflegeversicherung.MIT_ZUSCHLAG_FÜR_KINDERLOSE:
                    eingabe.PVZ = 1;
                    break;
                case Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE:
                    eingabe.PVZ = 0;
                    eingabe.PVA = 0;
                    break;
                case Pflegeversicherung.ABSCHLAG_ZWEI_KINDER:
                    eingabe.PVZ = 0;
                    eingabe.PVA = 1;
                    break;
                case Pflegeversicherung.ABSCHLAG_DREI_KINDER:
                    eingabe.PVZ = 0;
                    eingabe.PVA = 2;
                    break;
                case Pflegeversicherung.ABSCHLAG_VIER_KINDER:
                    eingabe.PVZ = 0;
                    eingabe.PVA = 3;
                    break;
                case Pflegeversicherung.ABSCHLAG_FÜNF_KINDER:
                    eingabe.PVZ = 0;
                    eingabe.PVA = 4;
                    break;
            }
        }
    }

    /// <summary>
    /// Input record; a new instance describes two spouses with a monthly period, no gross pay,
    /// statutory pension insurance, no church tax and no care insurance surcharge for the
    /// childless.
    /// </summary>
    public sealed class LohnsteuerklassenwahlEingabe
    {
        public int Jahr { get; set; } = 2025;
        public LZZ LZZ { get; set; } = LZZ.Monat;
        public bool NurLSt { get; set; } = false;

        public Bundesland Bundesland1 { get; set; } = Bundesland.BadenWürttemberg;
        public decimal Bruttolohn1 { get; set; } = 0;
        public decimal Freibetrag1 { get; set; } = 0;
        public decimal Hinzurechnungsbetrag1 { get; set; } = 0;
        public bool RVGesetzlich1 { get; set; } = true;
        public int PKV1 { get; set; } = 0;
        public decimal PKPV1 { get; set; } = 0;
        public Pflegeversicherung Pflegeversicherung1 { get; set; } = Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE;
        public decimal ZKF1 { get; set; } = 0;
        public Kirchensteuersatz KiStSatz1 { get; set; } = Kirchensteuersatz.KiStSatzOhne;
        public decimal KVZ1 { get; set; } = 0;

        public Bundesland Bundesland2 { get; set; } = Bundesland.BadenWürttemberg;
        public decimal Bruttolohn2 { get; set; } = 0;
        public decimal Freibetrag2 { get; set; } = 0;
        public decimal Hinzurechnungsbetrag2 { get; set; } = 0;
        public bool RVGesetzlich2 { get; set; } = true;
        public int PKV2 { get; set; } = 0;
        public decimal PKPV2 { get; set; } = 0;
        public Pflegeversicherung Pflegeversicherung2 { get; set; } = Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE;
        public decimal ZKF2 { get; set; } = 0;
        public Kirchensteuersatz KiStSatz2 { get; set; } = Kirchensteuersatz.KiStSatzOhne;
        public decimal KVZ2 { get; set; } = 0;
    }
}
