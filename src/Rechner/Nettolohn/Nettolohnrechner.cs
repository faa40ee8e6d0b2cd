/*
 * Computes net pay for one pay period from either a gross wage or a pension payment. Income tax,
 * solidarity surcharge and church tax come from a tax routine chosen per year, while the social
 * insurance shares are worked out in this class. The payout adds child benefit and a surcharge and
 * subtracts other deductions. Every input setter stores its value and reruns the whole calculation
 * through Ausgabe(), so the public result properties always match the latest inputs. Setters for
 * the year, the pay period and the two period flags first call ParameterWeiche, which loads the
 * year's parameters and the tax routine that Ausgabe() reads. The Brutto… methods work backwards
 * from a target net, payout or cost figure by adjusting the gross and recalculating until the
 * result matches.
 */
using System;
using KompaktRechner.Core.ESt;
using KompaktRechner.Core.LSt;
using KompaktRechner.Core.SV;
using KompaktRechner.Domain;

namespace KompaktRechner.Rechner.Nettolohn
{

    /// <summary>
    /// Berechnung des Netto-Arbeitslohns
    /// </summary>
    public sealed class Nettolohnrechner
    {

        /// <summary>
        /// Name der Berechnung
        /// </summary>
        public const string Name = "Nettolohnberechnung";

        // Versicherungszweige
        // Rentenversicherung
        public const int RV = 0;
        // Arbeitslosenversicherung
        public const int AV = 1;
        // Pflegeversicherung
        public const int PV = 2;
        // Krankenversicherung
        public const int KV = 3;

        // Person
        // Arbeitnehmeranteil
        public const int ANA = 0;
        // Arbeitgeberanteil
        public const int AGA = 1;
        // Arbeitnehmer- und Arbeitgeberanteil, gesamt
        public const int ANAAGA = 2;

        /// <summary>
        /// Switches the whole calculation between wage and pension payment. It decides which amount
        /// feeds entgelt and the tax input. It also routes SVWeiche to SVVersorgungsbezüge, where
        /// no pension or unemployment contributions and no employer shares arise.
        /// </summary>
        public bool AlsVersorgungsbezug
        {
            get { return alsVersorgungsbezug; }
            set { alsVersorgungsbezug = value; Ausgabe(); }
        }

        /// <summary>
        /// Like every input setter here, this stores the value and at once reruns Ausgabe(), so
        /// setting many inputs costs one full recalculation per assignment.
        /// Ausgabe(NettolohnEingabe) sets all fields first and recalculates only once.
        /// </summary>
        public decimal Arbeitslohn
        {
            get { return arbeitslohn; }
            set { arbeitslohn = value; Ausgabe(); }
        }

        /// <summary>
        /// Read by the calculation only while AlsVersorgungsbezug is set; in wage mode the stored
        /// amount affects no result.
        /// </summary>
        public decimal Versorgungsbezug
        {
            get { return versorgungsbezug; }
            set { versorgungsbezug = value; Ausgabe(); }
        }

        /// <summary>
        /// This and the three following VFB inputs reach the tax input only in pension mode; in
        /// wage mode Ausgabe() passes zeros in their place.
        /// </summary>
        public int VFBMonate
        {
            get { return vfbMonate; }
            set { vfbMonate = value; Ausgabe(); }
        }

        public int VFBErstjahr
        {
            get { return vfbErstjahr; }
            set { vfbErstjahr = value; Ausgabe(); }
        }

        /// <summary>
        /// Passed to the tax routine in cents (times HUNDERT) but, unlike the period amounts, never
        /// divided by pTage.
        /// </summary>
        public decimal VFBBetragErstmonat
        {
            get { return vfbBetragErstmonat; }
            set { vfbBetragErstmonat = value; Ausgabe(); }
        }

        public decimal VFBSonderzahlungenErstjahr
        {
            get { return vfbSonderzahlungenErstjahr; }
            set { vfbSonderzahlungenErstjahr = value; Ausgabe(); }
        }

        /// <summary>
        /// Besides recalculating, a new year reloads param and pap through ParameterWeiche. That
        /// reload has to come before Ausgabe(), because SV() reads param and the tax call goes
        /// through pap.
        /// </summary>
        public int Jahr
        {
            get { return jahr; }
            set { jahr = value; ParameterWeiche(); Ausgabe(); }
        }

        /// <summary>
        /// The period sets bemessungszeitraum in days, the tax period code and the per-day
        /// conversion in Ausgabe(). For 2023 and 2024 it also changes the second argument
        /// ParameterWeiche passes to LStWeiche, which is why this setter reloads.
        /// </summary>
        public NettolohnLZZ Lzz
        {
            get { return lzz; }
            set { lzz = value; ParameterWeiche(); Ausgabe(); }
        }

        /// <summary>
        /// Passed to the tax routine as its numeric Wert. Class IV together with an F other than 1
        /// also switches Ausgabe() to the AF branch, which clears the period allowance.
        /// </summary>
        public StKl Stkl
        {
            get { return stkl; }
            set { stkl = value; Ausgabe(); }
        }

        /// <summary>
        /// Copied into the tax input unchanged; only in combination with class IV and a value other
        /// than 1 does it change other tax fields.
        /// </summary>
        public decimal F
        {
            get { return f; }
            set { f = value; Ausgabe(); }
        }

        /// <summary>
        /// Converted to cents per tax unit like the wage. It is set to zero in the tax input when
        /// the class IV factor branch applies.
        /// </summary>
        public decimal Freibetrag
        {
            get { return freibetrag; }
            set { freibetrag = value; Ausgabe(); }
        }

        public decimal Hinzurechnungsbetrag
        {
            get { return hinzurechnungsbetrag; }
            set { hinzurechnungsbetrag = value; Ausgabe(); }
        }

        /// <summary>
        /// Supplies the Ost index into the yearly contribution limits and the KRV value. It also
        /// supplies PVS, which goes to the tax input; a PVS of 1 selects the lower employer care
        /// rate.
        /// </summary>
        public Bundesland Bundesland
        {
            get { return bundesland; }
            set { bundesland = value; Ausgabe(); }
        }

        /// <summary>
        /// When false, the tax input gets KRV 2 whatever the state. The pension contribution itself
        /// is governed by MitRV, not by this flag.
        /// </summary>
        public bool RVGesetzlich
        {
            get { return rvGesetzlich; }
            set { rvGesetzlich = value; Ausgabe(); }
        }

        /// <summary>
        /// Its PKV value goes to the tax input. A value above zero also makes Ausgabe() pass PKPV
        /// in cents; otherwise PKPV is sent as zero.
        /// </summary>
        public Krankenversicherung PKV
        {
            get { return pkv; }
            set { pkv = value; Ausgabe(); }
        }

        public decimal PKPV
        {
            get { return pkpv; }
            set { pkpv = value; Ausgabe(); }
        }

        /// <summary>
        /// Only its Prozentsatz is used, applied to the tax routine's BK result to derive church
        /// tax.
        /// </summary>
        public Kirchensteuersatz KiStSatz
        {
            get { return kistSatz; }
            set { kistSatz = value; Ausgabe(); }
        }

        /// <summary>
        /// Goes into the tax input as ZKF unchanged and has no effect on child benefit, which
        /// KindergeldZahl or KindergeldBetrag drive.
        /// </summary>
        public decimal KinderFBZahl
        {
            get { return kinderFBZahl; }
            set { kinderFBZahl = value; Ausgabe(); }
        }

        /// <summary>
        /// Ignored whenever KindergeldBetrag is non-zero; KindergeldErmitteln prefers the explicit
        /// amount.
        /// </summary>
        public int KindergeldZahl
        {
            get { return kindergeldZahl; }
            set { kindergeldZahl = value; Ausgabe(); }
        }

        public decimal KindergeldBetrag
        {
            get { return kindergeldBetrag; }
            set { kindergeldBetrag = value; Ausgabe(); }
        }

        public bool MitAltersentlastungsbetrag
        {
            get { return mitAltersentlastungsbetrag; }
            set { mitAltersentlastungsbetrag = value; Ausgabe(); }
        }

        public int AltersentlastungsbetragJahr
        {
            get { return altersentlastungsbetragJahr; }
            set { altersentlastungsbetragJahr = value; Ausgabe(); }
        }

        /// <summary>
        /// When non-zero it replaces the gross as entgelt for every social insurance step, while
        /// the tax still uses the gross. Zero means no override, so an override of exactly zero
        /// cannot be expressed.
        /// </summary>
        public decimal AbweichendeSVBemGrdl
        {
            get { return abweichendeSVBemGrdl; }
            set { abweichendeSVBemGrdl = value; Ausgabe(); }
        }

        /// <summary>
        /// Only values above zero matter. SV() then shrinks each contribution limit that the
        /// combined pay exceeds to this job's share of that pay.
        /// </summary>
        public decimal EntgeltAndDV
        {
            get { return entgeltAndDV; }
            set { entgeltAndDV = value; Ausgabe(); }
        }

        /// <summary>
        /// Enables the transition-zone formulas in SVWeiche. They apply only for a positive
        /// entgelt, only from 2020 on and only below each year's upper limit; otherwise the regular
        /// contributions from SV() stand.
        /// </summary>
        public bool MinijobGleitzone
        {
            get { return minijob; }
            set { minijob = value; Ausgabe(); }
        }

        /// <summary>
        /// Berechnung für Gleitzone ab Oktober 2022
        /// </summary>
        public bool Minijob2022AbOktober
        {
            // For 2022 only, this selects SVMinijobAb2022Oktober with limits 520 and 1600 instead
            // of the 450 to 1300 formula.
            get { return minijob2022AbOktober; }
            set { minijob2022AbOktober = value; Ausgabe(); }
        }

        /// <summary>
        /// Its integer value indexes the yearly care-rate tables BeitragssatzPV, BeitragssatzPVAG
        /// and BeitragssatzPVAGSachsen, so the enum order must line up with those tables. From 2024
        /// it also sets PVZ and PVA in the tax input.
        /// </summary>
        public Pflegeversicherung PflegeversicherungArt
        {
            get { return pflegeversicherungArt; }
            set { pflegeversicherungArt = value; Ausgabe(); }
        }

        /// <summary>
        /// Held as a fraction of the base: SV() multiplies the base by kvz or kvz / 2 directly,
        /// while the tax input receives kvz times 100.
        /// </summary>
        public decimal KVZ
        {
            get { return kvz; }
            set { kvz = value; Ausgabe(); }
        }

        /// <summary>
        /// Subtracted only from Auszahlungsbetrag; net pay and employer costs ignore it.
        /// </summary>
        public decimal Abzüge
        {
            get { return abzüge; }
            set { abzüge = value; Ausgabe(); }
        }

        /// <summary>
        /// Added to both the payout and the employer costs, but not to net pay.
        /// </summary>
        public decimal Zuschlag
        {
            get { return Zuschlag1; }
            set { Zuschlag1 = value; Ausgabe(); }
        }

        /// <summary>
        /// Matters only for 2023. For a non-yearly period it picks the pre-July care rates and
        /// makes ParameterWeiche pass 1 to LStWeiche. With a yearly period the care rates are
        /// averaged over both halves whatever this flag says.
        /// </summary>
        public bool BisJuli2023
        {
            get { return bisJuli2023; }
            set { bisJuli2023 = value; ParameterWeiche(); Ausgabe(); }
        }

        /// <summary>
        /// Affects only 2024: when set, ParameterWeiche passes 0 to LStWeiche, the same as for a
        /// yearly period.
        /// </summary>
        public bool Dezember2024
        {
            get { return dezember2024; }
            set { dezember2024 = value; ParameterWeiche(); Ausgabe(); }
        }

        // Lohnsteuer
        public bool MitLSt
        {
            // Each tax flag only zeroes its own result after the tax routine has run; the routine
            // is called with the same input either way.
            get { return mitLSt; }
            set { mitLSt = value; Ausgabe(); }
        }

        // Solidaritätszuschlag
        public bool MitSolZ
        {
            get { return mitSolz; }
            set { mitSolz = value; Ausgabe(); }
        }

        // Kirchensteuer
        public bool MitKiSt
        {
            get { return mitKiSt; }
            set { mitKiSt = value; Ausgabe(); }
        }

        // Rentenversicherung
        public bool MitRV
        {
            // Each contribution flag zeroes its branch's employee and employer amounts in the SV
            // paths; it does not change the bases or limits.
            get { return mitRV; }
            set { mitRV = value; Ausgabe(); }
        }

        // Arbeitslosenversicherung
        public bool MitAV
        {
            get { return mitAV; }
            set { mitAV = value; Ausgabe(); }
        }

        // Pflegeversicherung
        public bool MitPV
        {
            get { return mitPV; }
            set { mitPV = value; Ausgabe(); }
        }

        // Krankenversicherung
        public bool MitKV
        {
            get { return mitKV; }
            set { mitKV = value; Ausgabe(); }
        }

        // Kindergeld
        public bool MitKiGeld
        {
            // When cleared, Kindergeld is zero and the payout leaves it out; Nettobetrag does not
            // include child benefit in either case.
            get { return mitKiGeld; }
            set { mitKiGeld = value; Ausgabe(); }
        }

        // Umlage 1
        public decimal U1Prozentsatz
        {
            // A fraction applied to the capped pension base Beitragsbemessungsgrundlage[RV] to
            // give U1, which then counts toward Lohnkosten.
            get { return u1Prozentsatz; }
            set { u1Prozentsatz = value; Ausgabe(); }
        }

        // Umlage 2
        public decimal U2Prozentsatz
        {
            get { return u2Prozentsatz; }
            set { u2Prozentsatz = value; Ausgabe(); }
        }

        // Umlage 3
        public decimal U3Prozentsatz
        {
            get { return u3Prozentsatz; }
            set { u3Prozentsatz = value; Ausgabe(); }
        }

        // Umlage 3
        public bool MitU3
        {
            get { return mitU3; }
            set { mitU3 = value; Ausgabe(); }
        }

        /// <summary>
        /// Refers to the same object as param and is refreshed only by ParameterWeiche.
        /// </summary>
        public SVParameter SVParameter { get; private set; }
        public decimal AnteilNettobetrag { get; private set; }
        public decimal AnteilAuszahlungsbetrag { get; private set; }

        /// <summary>
        /// These results are written only by Ausgabe() and its helpers, so they describe the inputs
        /// as of the last recalculation.
        /// </summary>
        public decimal Lohnsteuer { get; private set; }
        public decimal Solidaritätszuschlag { get; private set; }
        public decimal Kirchensteuer { get; private set; }
        public decimal SteuernGesamt { get; private set; }
        public decimal BerücksichtigteKVPVBeiträge { get; private set; }
        public DetailsLohnsteuer DetailsLohnsteuer { get; private set; }
        /// <summary>
        /// The contribution arrays are indexed by ANA, AGA and ANAAGA. The limit and base arrays
        /// are indexed by RV, AV, PV and KV, and so is the rate array, of which those four slots
        /// are filled.
        /// </summary>
        public decimal[] Rentenversicherung { get; private set; }
        public decimal[] Arbeitslosenversicherung { get; private set; }
        public decimal[] Krankenversicherung { get; private set; }
        public decimal[] Pflegeversicherung { get; private set; }
        public decimal[] KVZusatzbeitrag { get; private set; }
        public decimal[] SozialversicherungGesamt { get; private set; }
        public decimal[] Beitragsbemessungsgrenze { get; private set; }
        public decimal[] Beitragsbemessungsgrundlage { get; private set; }
        public decimal[] Beitragssatz { get; private set; }
        public decimal AbzügeGesamt { get; private set; }
        public decimal Kindergeld { get; private set; }
        public decimal Nettobetrag { get; private set; }
        public decimal Auszahlungsbetrag { get; private set; }
        public decimal Lohnkosten { get; private set; }
        public decimal U1 { get; private set; }
        public decimal U2 { get; private set; }
        public decimal U3 { get; private set; }
        public decimal UGesamt { get; private set; }
        /// <summary>
        /// Backing value for Zuschlag. Written directly through this setter, it changes
        /// Auszahlungsbetrag and Lohnkosten only at the next recalculation.
        /// </summary>
        public decimal Zuschlag1 { get; set; }

        bool alsVersorgungsbezug;
        decimal arbeitslohn;                     // in Euro
        decimal versorgungsbezug;                // in Euro
        int vfbMonate;                           // Anzahl Monate Versorgungsbezug im Kalenderjahr (ZMVB)
        int vfbErstjahr;                         // erstes Kalenderjahr, in dem Versogungsbezug gewährt wurde
        decimal vfbBetragErstmonat;              // in Euro
        decimal vfbSonderzahlungenErstjahr;      // in Euro
        int jahr;
        NettolohnLZZ lzz;
        StKl stkl;
        decimal f;
        decimal freibetrag;
        decimal hinzurechnungsbetrag;
        Bundesland bundesland;
        bool rvGesetzlich;
        Krankenversicherung pkv;
        decimal pkpv;                            // private Pflege-Pflichtversicherung, Wert in Euro
        Kirchensteuersatz kistSatz;
        decimal kinderFBZahl;                    // Anzahl Kinderfreibeträge (ZKF), 0.5 entspricht einem halben Kinderfreibetrag
        int kindergeldZahl;                      // Anzahl Kindergeld-Anspruchskinder
        decimal kindergeldBetrag;                // Zahlbetrag Kindergeld (sofern eingegeben, wird dieser Wert statt der KindergeldZahl verwendet)
        bool mitAltersentlastungsbetrag;
        int altersentlastungsbetragJahr;         // Jahr für den Altersentlastungsbetrag (AJAHR)
        decimal abweichendeSVBemGrdl;            // abweichende Bemessungsgrundlage für nur diesen Monat SV abweichend von entgelt
        decimal entgeltAndDV;                    // Entgelt anderer Beschäftigungsverhältnisse, mindert anteilig die Beitragsbemessungsgrenzen
        bool minijob;
        bool minijob2022AbOktober;
        Pflegeversicherung pflegeversicherungArt;
        decimal abzüge;                          // sonstige Abzüge vom Auszahlungsbetrag
        decimal u1Prozentsatz;
        decimal u2Prozentsatz;
        decimal u3Prozentsatz;
        bool mitU3;
        decimal kvz;                             // Kassenindividueller Zusatzbeitrag
        /// <summary>
        /// Social insurance base for the current run, recomputed at the start of every Ausgabe().
        /// In the transition zone SVWeiche overwrites it with a monthly figure for the rest of that
        /// run.
        /// </summary>
        decimal entgelt;
        decimal bemessungszeitraum;              // Lohnzahlungszeitraum in Tagen
        /// <summary>
        /// Year parameters loaded by ParameterWeiche. SV() and the minijob formulas read limits,
        /// rates and factors from here, so it must be set before the first Ausgabe().
        /// </summary>
        SVParameter param;
        /// <summary>
        /// Tax routine selected by ParameterWeiche for the year and period. Ausgabe() fills a
        /// PAPEingabe, calls LST on it and reads the results back from this object.
        /// </summary>
        PAP pap;
        bool bisJuli2023;                        // Berechnung Jahr 2023 bis Juli 2023
        bool dezember2024;

        bool mitLSt;
        bool mitSolz;
        bool mitKiSt;

        bool mitRV;
        bool mitAV;
        bool mitKV;
        bool mitPV;

        bool mitKiGeld;

        /// <summary>
        /// Year thresholds at which rate tables, PV tax inputs and contribution formulas switch.
        /// </summary>
        const int jahr2019 = 2019;
        const int jahr2020 = 2020;
        const int jahr2023 = 2023;
        const int jahr2024 = 2024;
        /// <summary>
        /// _360 is the day basis: yearly limits and yearly tax details are divided by 360 and
        /// multiplied by the period's days. _30 converts entgelt to and from a 30-day month in the
        /// transition zone.
        /// </summary>
        const int _2 = 2;
        const int _7 = 7;
        const int _12 = 12;
        const int _30 = 30;
        const int _360 = 360;

        /// <summary>
        /// HUNDERT converts between euros and the cent amounts exchanged with the tax routine.
        /// </summary>
        const decimal HUNDERT = 100m;
        const decimal _450 = 450.00m;
        const decimal _520 = 520.00m;
        const decimal _1300 = 1300.00m;
        const decimal _1600 = 1600.00m;
        const decimal _2000 = 2000.00m;

        /// <summary>
        /// Starts from a default NettolohnEingabe, so the first results are whatever those defaults
        /// produce.
        /// </summary>
        public Nettolohnrechner() : this(new NettolohnEingabe())
        {
        }

        /// <summary>
        /// The result arrays are created once here and only overwritten later, so references handed
        /// out through the properties see every later recalculation. They must exist before
        /// Ausgabe(eingabe) runs, because the calculation writes into them.
        /// </summary>
        public Nettolohnrechner(NettolohnEingabe eingabe)
        {
            DetailsLohnsteuer = new DetailsLohnsteuer();
            Rentenversicherung = new decimal[3];
            Arbeitslosenversicherung = new decimal[3];
            Krankenversicherung = new decimal[3];
            Pflegeversicherung = new decimal[3];
            KVZusatzbeitrag = new decimal[3];
            SozialversicherungGesamt = new decimal[3];
            Beitragsbemessungsgrenze = new decimal[4];
            Beitragsbemessungsgrundlage = new decimal[4];
            Beitragssatz = new decimal[5];
            Ausgabe(eingabe);
        }

        /// <summary>
        /// Copies all inputs into the fields without per-field recalculation. In pension mode
        /// arbeitslohn keeps its previous value, and in wage mode the five pension fields keep
        /// theirs.
        /// </summary>
        public void Ausgabe(NettolohnEingabe eingabe)
        {
            alsVersorgungsbezug = eingabe.AlsVersorgungsbezug;
            if (alsVersorgungsbezug)
            {
                versorgungsbezug = eingabe.Versorgungsbezug;
                vfbMonate = eingabe.VFBMonate;
                vfbErstjahr = eingabe.VFBErstjahr;
                vfbBetragErstmonat = eingabe.VFBBetragErstmonat;
                vfbSonderzahlungenErstjahr = eingabe.VFBSonderzahlungenErstjahr;
            }
            else
            {
                arbeitslohn = eingabe.Arbeitslohn;
            }
            jahr = eingabe.Jahr;
            lzz = eingabe.LZZ;
            stkl = eingabe.StKl;
            f = eingabe.F;
            freibetrag = eingabe.Freibetrag;
            hinzurechnungsbetrag = eingabe.Hinzurechnungsbetrag;
            bundesland = eingabe.Bundesland;
            rvGesetzlich = eingabe.RVGesetzlich;
            pkv = eingabe.PKV;
            kistSatz = eingabe.KiStSatz;
            kinderFBZahl = eingabe.KinderFBZahl;
            kindergeldZahl = eingabe.KindergeldZahl;
            kindergeldBetrag = eingabe.KindergeldBetrag;
            mitAltersentlastungsbetrag = eingabe.MitAltersentlastungsbetrag;
            altersentlastungsbetragJahr = eingabe.AltersentlastungsbetragJahr;
            abweichendeSVBemGrdl = eingabe.AbweichendeSVBemGrdl;
            entgeltAndDV = eingabe.EntgeltAndDV;
            minijob = eingabe.MinijobGleitzone;
            minijob2022AbOktober = eingabe.Minijob2022AbOktober;
            pflegeversicherungArt = eingabe.Pflegeversicherung;
            pkpv = eingabe.PKPV;
            bisJuli2023 = eingabe.BisJuli2023;
            dezember2024 = eingabe.Dezember2024;
            abzüge = eingabe.Abzüge;
            Zuschlag1 = eingabe.Zuschlag;
            u1Prozentsatz = eingabe.U1Prozentsatz;
            u2Prozentsatz = eingabe.U2Prozentsatz;
            mitU3 = eingabe.MitU3;
            kvz = eingabe.KVZ;
            mitLSt = eingabe.MitLSt;
            mitSolz = eingabe.MitSolz;
            mitKiSt = eingabe.MitKiSt;
            mitRV = eingabe.MitRV;
            mitKV = eingabe.MitKV;
            mitPV = eingabe.MitPV;
            mitAV = eingabe.MitAV;
            mitKiGeld = eingabe.MitKiGeld;
            // ParameterWeiche must come before Ausgabe(), because the year and period just copied
            // decide param and pap, which the calculation reads.
            ParameterWeiche();
            Ausgabe();
        }

        /// <summary>
        /// Finds the gross wage whose net equals the target. It starts with the gross set to the
        /// target, then repeatedly adds the remaining net gap to the gross, rounded to cents.
        /// Example: target 2000.00 and net 1400.00 at that gross give a new gross of 2600.00, and
        /// the next run narrows the gap further. The result is left in all properties. If no stop
        /// condition is met in 200 steps, the last attempt stays in place.
        /// </summary>
        public void BruttolohnFürNetto(decimal zielbetrag)
        {
            // A net one cent above or below the target ends the main loop; the single-cent steps
            // further down then seek the exact figure.
            decimal zielbetragOberGrenze = zielbetrag + 0.01m;
            decimal zielbetragUnterGrenze = zielbetrag - 0.01m;
            // The field is written and Ausgabe() called directly, so each attempt costs exactly
            // one recalculation.
            arbeitslohn = zielbetrag;
            Ausgabe();
            decimal differenz = decimal.Zero;
            // Maximal 200 Iterationen
            for (int i = 0; i < 200; i++)
            {
                differenz = zielbetrag - Nettobetrag;
                arbeitslohn = Math.Round(arbeitslohn + differenz, 2, MidpointRounding.AwayFromZero);
                Ausgabe();
                if (Nettobetrag == zielbetrag)
                {
                    return;
                }
                if (Nettobetrag == zielbetragOberGrenze || Nettobetrag == zielbetragUnterGrenze)
                {
                    break;
                }
            }
            // One cent low: raise the gross by a cent, at most 7 times, stopping once net is no
            // longer below the target. Net may therefore end at or above the target.
            if (Nettobetrag == zielbetragUnterGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Nettobetrag < zielbetrag)
                    {
                        arbeitslohn = Math.Round(arbeitslohn + 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            // One cent high: the mirror case, which lowers the gross by a cent until net is no
            // longer above the target.
            if (Nettobetrag == zielbetragOberGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Nettobetrag > zielbetrag)
                    {
                        arbeitslohn = Math.Round(arbeitslohn - 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Same search as BruttolohnFürNetto, but measured on Auszahlungsbetrag. Kindergeld,
        /// Zuschlag and other deductions are therefore part of the gap that each step adds to the
        /// gross.
        /// </summary>
        public void BruttolohnFürAuszahlungsbetrag(decimal zielbetrag)
        {
            decimal zielbetragOberGrenze = zielbetrag + 0.01m;
            decimal zielbetragUnterGrenze = zielbetrag - 0.01m;
            arbeitslohn = zielbetrag;
            Ausgabe();
            decimal differenz = decimal.Zero;
            // Maximal 200 Iterationen
            for (int i = 0; i < 200; i++)
            {
                // Example: target 1500.00 and a payout of 1650.00 lower the gross by 150.00.
                differenz = zielbetrag - Auszahlungsbetrag;
                arbeitslohn = Math.Round(arbeitslohn + differenz, 2, MidpointRounding.AwayFromZero);
                Ausgabe();
                if (Auszahlungsbetrag == zielbetrag)
                {
                    return;
                }
                if (Auszahlungsbetrag == zielbetragOberGrenze || Auszahlungsbetrag == zielbetragUnterGrenze)
                {
                    break;
                }
            }
            if (Auszahlungsbetrag == zielbetragUnterGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Auszahlungsbetrag < zielbetrag)
                    {
                        arbeitslohn = Math.Round(arbeitslohn + 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            if (Auszahlungsbetrag == zielbetragOberGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Auszahlungsbetrag > zielbetrag)
                    {
                        arbeitslohn = Math.Round(arbeitslohn - 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Same search on Lohnkosten, which includes employer contributions, Zuschlag and levies on
        /// top of the gross. Example: costs of 3600.00 at a gross of 3000.00 against a target of
        /// 3000.00 lower the gross to 2400.00 for the next attempt.
        /// </summary>
        public void BruttolohnFürLohnkosten(decimal zielbetrag)
        {
            decimal zielbetragOberGrenze = zielbetrag + 0.01m;
            decimal zielbetragUnterGrenze = zielbetrag - 0.01m;
            arbeitslohn = zielbetrag;
            Ausgabe();
            decimal differenz = decimal.Zero;
            // Maximal 200 Iterationen
            for (int i = 0; i < 200; i++)
            {
                differenz = zielbetrag - Lohnkosten;
                arbeitslohn = Math.Round(arbeitslohn + differenz, 2, MidpointRounding.AwayFromZero);
                Ausgabe();
                if (Lohnkosten == zielbetrag)
                {
                    return;
                }
                if (Lohnkosten == zielbetragOberGrenze || Lohnkosten == zielbetragUnterGrenze)
                {
                    break;
                }
            }
            if (Lohnkosten == zielbetragUnterGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Lohnkosten < zielbetrag)
                    {
                        arbeitslohn = Math.Round(arbeitslohn + 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            if (Lohnkosten == zielbetragOberGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Lohnkosten > zielbetrag)
                    {
                        arbeitslohn = Math.Round(arbeitslohn - 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Pension counterpart of BruttolohnFürNetto; it adjusts versorgungsbezug instead of
        /// arbeitslohn. It expects AlsVersorgungsbezug to be set, because only then does
        /// versorgungsbezug enter entgelt, the tax input and Nettobetrag; otherwise no step changes
        /// the result.
        /// </summary>
        public void BruttoversorgungsbezugFürNetto(decimal zielbetrag)
        {
            decimal zielbetragOberGrenze = zielbetrag + 0.01m;
            decimal zielbetragUnterGrenze = zielbetrag - 0.01m;
            versorgungsbezug = zielbetrag;
            Ausgabe();
            decimal differenz = decimal.Zero;
            // Maximal 200 Iterationen
            for (int i = 0; i < 200; i++)
            {
                differenz = zielbetrag - Nettobetrag;
                versorgungsbezug = Math.Round(versorgungsbezug + differenz, 2, MidpointRounding.AwayFromZero);
                Ausgabe();
                if (Nettobetrag == zielbetrag)
                {
                    return;
                }
                if (Nettobetrag == zielbetragOberGrenze || Nettobetrag == zielbetragUnterGrenze)
                {
                    break;
                }
            }
            if (Nettobetrag == zielbetragUnterGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Nettobetrag < zielbetrag)
                    {
                        versorgungsbezug = Math.Round(versorgungsbezug + 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            if (Nettobetrag == zielbetragOberGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Nettobetrag > zielbetrag)
                    {
                        versorgungsbezug = Math.Round(versorgungsbezug - 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Pension counterpart of BruttolohnFürAuszahlungsbetrag, with the same need for
        /// AlsVersorgungsbezug to be set.
        /// </summary>
        public void BruttoversorgungsbezugFürAuszahlungsbetrag(decimal zielbetrag)
        {
            decimal zielbetragOberGrenze = zielbetrag + 0.01m;
            decimal zielbetragUnterGrenze = zielbetrag - 0.01m;
            versorgungsbezug = zielbetrag;
            Ausgabe();
            decimal differenz = decimal.Zero;
            // Maximal 200 Iterationen
            for (int i = 0; i < 200; i++)
            {
                differenz = zielbetrag - Auszahlungsbetrag;
                versorgungsbezug = Math.Round(versorgungsbezug + differenz, 2, MidpointRounding.AwayFromZero);
                Ausgabe();
                if (Auszahlungsbetrag == zielbetrag)
                {
                    return;
                }
                if (Auszahlungsbetrag == zielbetragOberGrenze || Auszahlungsbetrag == zielbetragUnterGrenze)
                {
                    break;
                }
            }
            if (Auszahlungsbetrag == zielbetragUnterGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Auszahlungsbetrag < zielbetrag)
                    {
                        versorgungsbezug = Math.Round(versorgungsbezug + 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            if (Auszahlungsbetrag == zielbetragOberGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Auszahlungsbetrag > zielbetrag)
                    {
                        versorgungsbezug = Math.Round(versorgungsbezug - 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Pension counterpart of BruttolohnFürLohnkosten. In pension mode the employer shares are
        /// zero, so Lohnkosten moves with versorgungsbezug, Zuschlag and the levies only.
        /// </summary>
        public void BruttoversorgungsbezugFürLohnkosten(decimal zielbetrag)
        {
            decimal zielbetragOberGrenze = zielbetrag + 0.01m;
            decimal zielbetragUnterGrenze = zielbetrag - 0.01m;
            versorgungsbezug = zielbetrag;
            Ausgabe();
            decimal differenz = decimal.Zero;
            // Maximal 200 Iterationen
            for (int i = 0; i < 200; i++)
            {
                differenz = zielbetrag - Lohnkosten;
                versorgungsbezug = Math.Round(versorgungsbezug + differenz, 2, MidpointRounding.AwayFromZero);
                Ausgabe();
                if (Lohnkosten == zielbetrag)
                {
                    return;
                }
                if (Lohnkosten == zielbetragOberGrenze || Lohnkosten == zielbetragUnterGrenze)
                {
                    break;
                }
            }
            if (Lohnkosten == zielbetragUnterGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Lohnkosten < zielbetrag)
                    {
                        versorgungsbezug = Math.Round(versorgungsbezug + 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            if (Lohnkosten == zielbetragOberGrenze)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (Lohnkosten > zielbetrag)
                    {
                        versorgungsbezug = Math.Round(versorgungsbezug - 0.01m, 2, MidpointRounding.AwayFromZero);
                        Ausgabe();
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the full calculation in a fixed order: social insurance base and contributions, tax
        /// input and tax call, tax details, then net, payout and employer costs. Later steps read
        /// earlier results: net needs SozialversicherungGesamt[ANA] and the levies need
        /// Beitragsbemessungsgrundlage[RV], so the order must be kept.
        /// </summary>
        void Ausgabe()
        {
            bemessungszeitraum = lzz.Tage;
            // The override applies only to social insurance; the tax input below always uses
            // arbeitslohn or versorgungsbezug.
            if (abweichendeSVBemGrdl == decimal.Zero)
            {
                entgelt = alsVersorgungsbezug ? versorgungsbezug : arbeitslohn;
            }
            else
            {
                entgelt = abweichendeSVBemGrdl;
            }
            // SVWeiche fills the limits, rates, bases and all contribution arrays; nothing in the
            // tax part below depends on them.
            SVWeiche();
            // A fresh input object each run keeps no value from the previous run. Fields that are
            // not assigned keep whatever PAPEingabe sets initially.
            PAPEingabe pa = new PAPEingabe();
            pa.LZZ = lzz.Lzz;
            // For period code 4, amounts are divided by lzz.Tage before the tax call and the
            // results are multiplied back; for every other code pTage is 1. Example: 2500.00 with
            // pTage 1 enters as 250000, while 700.00 over 7 days enters as 10000.
            decimal pTage = lzz.Lzz == 4 ? lzz.Tage : 1;
            if (alsVersorgungsbezug)
            {
                // The pension amount is passed both as the general income RE4 and as the pension
                // part VBEZ, in cents per tax unit.
                pa.RE4 = versorgungsbezug * HUNDERT / pTage;
                pa.VBEZ = pa.RE4;
                pa.VBEZM = vfbBetragErstmonat * HUNDERT;
                pa.VBEZS = vfbSonderzahlungenErstjahr * HUNDERT;
                pa.ZMVB = vfbMonate;
                pa.VJAHR = vfbErstjahr;
            }
            else
            {
                // In wage mode all pension fields are zeroed, so earlier pension inputs cannot
                // leak into the tax.
                pa.RE4 = arbeitslohn * HUNDERT / pTage;
                pa.VBEZ = decimal.Zero;
                pa.VBEZM = decimal.Zero;
                pa.VBEZS = decimal.Zero;
                pa.ZMVB = 0;
                pa.VJAHR = 0;
            }
            pa.LZZFREIB = freibetrag * HUNDERT / pTage;
            pa.LZZHINZU = hinzurechnungsbetrag * HUNDERT / pTage;
            pa.STKL = stkl.Wert;
            pa.PVS = bundesland.PVS;
            pa.ZKF = kinderFBZahl;
            // A statutory pension gives KRV 1 when bundesland.Ost is 1 and 0 otherwise; a
            // non-statutory one always gives 2.
            if (rvGesetzlich)
            {
                pa.KRV = bundesland.Ost == 1 ? 1 : 0;
            }
            else
            {
                pa.KRV = 2;
            }
            pa.PKV = pkv.PKV;
            // ab 2024 PVZ-Übergangsfrist für KVJ nach 1992 und PV-Beitragssatzabschlag Kinder 2-5
            if (jahr < jahr2024)
            {
                // Before 2024 only PVZ is set: 1 for the childless surcharge and 0 for every other
                // kind, so child discounts never reach the tax input.
                pa.PVZ = pflegeversicherungArt == KompaktRechner.Domain.Pflegeversicherung.MIT_ZUSCHLAG_FÜR_KINDERLOSE ? 1 : 0;
            }
            else
            {
                // From 2024, PVA carries 1 to 4 for the discount kinds from two to five children,
                // and PVZ is 1 only for the surcharge. The surcharge case leaves PVA as PAPEingabe
                // starts it, and any other enum value leaves both fields untouched.
                switch (PflegeversicherungArt)
                {
                    case KompaktRechner.Domain.Pflegeversicherung.MIT_ZUSCHLAG_FÜR_KINDERLOSE:
                        pa.PVZ = 1;
                        break;
                    case KompaktRechner.Domain.Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE:
                        pa.PVZ = 0;
                        pa.PVA = 0;
                        break;
                    case KompaktRechner.Domain.Pflegeversicherung.ABSCHLAG_ZWEI_KINDER:
                        pa.PVZ = 0;
                        pa.PVA = 1;
                        break;
                    case KompaktRechner.Domain.Pflegeversicherung.ABSCHLAG_DREI_KINDER:
                        pa.PVZ = 0;
                        pa.PVA = 2;
                        break;
                    case KompaktRechner.Domain.Pflegeversicherung.ABSCHLAG_VIER_KINDER:
                        pa.PVZ = 0;
                        pa.PVA = 3;
                        break;
                    case KompaktRechner.Domain.Pflegeversicherung.ABSCHLAG_FÜNF_KINDER:
                        pa.PVZ = 0;
                        pa.PVA = 4;
                        break;
                }
            }
            // The private care premium is sent in cents only when the PKV value is above zero.
            pa.PKPV = pa.PKV > decimal.Zero ? pkpv * HUNDERT : decimal.Zero;
            pa.ALTER1 = mitAltersentlastungsbetrag ? 1 : 0;
            pa.AJAHR = altersentlastungsbetragJahr;
            pa.R = 1;
            pa.F = f;
            // With class IV and an F other than 1, AF is set and LZZFREIB cleared; the repeated F
            // assignment leaves F unchanged.
            if (f != 1 && stkl == StKl.IV)
            {
                pa.F = f;
                pa.AF = 1;
                pa.LZZFREIB = decimal.Zero;
            }
            // kvz is held as a fraction, so this passes it as a percentage figure: 0.017 becomes
            // 1.7.
            pa.KVZ = kvz * HUNDERT;
            // LST reads the whole input; every pap value read below comes from this call.
            pap.LST(pa);
            // LSTLZZ and SOLZLZZ come back in cents per tax unit. They are turned into euros,
            // multiplied by pTage and rounded half away from zero. Example: 1234 per day over 7
            // days gives 12.34 × 7 = 86.38.
            Lohnsteuer = MitLSt ? Math.Round(pap.LSTLZZ / HUNDERT * pTage, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            Solidaritätszuschlag = MitSolZ ? Math.Round(pap.SOLZLZZ / HUNDERT * pTage, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            // Church tax is BK times the rate, floored to whole units and then divided by 100.
            // Unlike the two taxes above, it is not rounded again after multiplying by pTage.
            Kirchensteuer = MitKiSt ? Math.Floor(pap.BK * kistSatz.Prozentsatz) / HUNDERT * pTage : decimal.Zero;
            SteuernGesamt = Lohnsteuer + Solidaritätszuschlag + Kirchensteuer;
            // VKVLZZ is converted to euros without the pTage factor and counts as zero for years
            // before 2011.
            BerücksichtigteKVPVBeiträge = jahr >= 2011 ? Math.Round(pap.VKVLZZ / HUNDERT, 2, MidpointRounding.AwayFromZero) : 0;
            // Details Lohnsteuer
            DetailsLohnsteuer.Maßstablohnsteuer = pap.BK / HUNDERT * pTage;
            // ALTE, VSP, FVB and FVBZ are scaled to the period. Code 1 takes them as they are,
            // code 2 divides by 12, code 3 scales by 7/360 and code 4 by pTage/360. Any other code
            // leaves the previous details in place.
            switch (lzz.Lzz)
            {
                case 1:
                    // The relief and the pension allowance are rounded up to the cent, while the
                    // two other amounts are rounded half away. Example for code 2: 1900.00 / 12 =
                    // 158.3333 becomes 158.34 here, but 158.33 for the flat-rate amount.
                    DetailsLohnsteuer.Altersentlastungsbetrag = mitAltersentlastungsbetrag
                        ? Math.Ceiling(pap.ALTE * 100) / 100 : decimal.Zero;
                    // The flat-rate amount depends on arbeitslohn being non-zero, in pension mode
                    // as well.
                    DetailsLohnsteuer.Vorsorgepauschale = arbeitslohn != decimal.Zero
                        ? Math.Round(pap.VSP, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    DetailsLohnsteuer.Versorgungsfreibetrag = AlsVersorgungsbezug
                        ? Math.Ceiling(pap.FVB * 100) / 100 : decimal.Zero;
                    DetailsLohnsteuer.Zuschlag = AlsVersorgungsbezug
                        ? Math.Round(pap.FVBZ, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    break;
                case 2:
                    DetailsLohnsteuer.Altersentlastungsbetrag = mitAltersentlastungsbetrag
                        ? Math.Ceiling(pap.ALTE / _12 * 100) / 100 : decimal.Zero;
                    DetailsLohnsteuer.Vorsorgepauschale = arbeitslohn != decimal.Zero
                        ? Math.Round(pap.VSP / _12, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    DetailsLohnsteuer.Versorgungsfreibetrag = AlsVersorgungsbezug
                        ? Math.Ceiling(pap.FVB / _12 * 100) / 100 : decimal.Zero;
                    DetailsLohnsteuer.Zuschlag = AlsVersorgungsbezug
                        ? Math.Round(pap.FVBZ / _12, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    break;
                case 3:
                    DetailsLohnsteuer.Altersentlastungsbetrag = mitAltersentlastungsbetrag
                        ? Math.Ceiling(pap.ALTE / _360 * _7 * 100) / 100 : decimal.Zero;
                    DetailsLohnsteuer.Vorsorgepauschale = arbeitslohn != decimal.Zero
                        ? Math.Round(pap.VSP / _360 * _7, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    DetailsLohnsteuer.Versorgungsfreibetrag = AlsVersorgungsbezug
                        ? Math.Ceiling(pap.FVB / _360 * _7 * 100) / 100 : decimal.Zero;
                    DetailsLohnsteuer.Zuschlag = AlsVersorgungsbezug
                        ? Math.Round(pap.FVBZ / _360 * _7, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    break;
                case 4:
                    DetailsLohnsteuer.Altersentlastungsbetrag = mitAltersentlastungsbetrag
                        ? Math.Ceiling(pap.ALTE / _360 * pTage * 100) / 100 : decimal.Zero;
                    DetailsLohnsteuer.Vorsorgepauschale = arbeitslohn != decimal.Zero
                        ? Math.Round(pap.VSP / _360 * pTage, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    DetailsLohnsteuer.Versorgungsfreibetrag = AlsVersorgungsbezug
                        ? Math.Ceiling(pap.FVB / _360 * pTage * 100) / 100 : decimal.Zero;
                    DetailsLohnsteuer.Zuschlag = AlsVersorgungsbezug
                        ? Math.Round(pap.FVBZ / _360 * pTage, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    break;
            }
            // The sum uses the already rounded parts, so it equals the two figures shown side by
            // side.
            DetailsLohnsteuer.SummeVersorgungsfreibetragZuschlag = DetailsLohnsteuer.Versorgungsfreibetrag + DetailsLohnsteuer.Zuschlag;

            // Only the employee share counts as a deduction; employer shares appear in Lohnkosten
            // instead.
            AbzügeGesamt = SteuernGesamt + SozialversicherungGesamt[ANA];
            // KindergeldErmitteln is called only when MitKiGeld is set, so its parameter lookup is
            // skipped otherwise.
            Kindergeld = MitKiGeld ? KindergeldErmitteln() : decimal.Zero;
            // Net pay is gross minus taxes and employee contributions; Kindergeld, Zuschlag and
            // Abzüge do not enter it.
            Nettobetrag = alsVersorgungsbezug ? versorgungsbezug : arbeitslohn;
            Nettobetrag -= AbzügeGesamt;
            decimal brutto = alsVersorgungsbezug ? versorgungsbezug : arbeitslohn;
            // Example: net 1800.00 of a gross of 2500.00 gives 0.72. A zero gross or zero net
            // yields 0 instead of a division.
            AnteilNettobetrag = brutto != decimal.Zero && Nettobetrag != decimal.Zero ? Nettobetrag / brutto : decimal.Zero;
            // Payout = net + Kindergeld + Zuschlag − other deductions, so it can fall below net
            // when Abzüge exceed the additions.
            Auszahlungsbetrag = Nettobetrag + Kindergeld + Zuschlag1 - abzüge;
            AnteilAuszahlungsbetrag = brutto != decimal.Zero && Auszahlungsbetrag != decimal.Zero ? Auszahlungsbetrag / brutto : decimal.Zero;
            // The U3 rate is set fresh on every run: param.U3 when MitU3 is set, zero otherwise.
            u3Prozentsatz = mitU3 ? param.U3 : decimal.Zero;
            // Lohnkosten
            U1 = Math.Round(u1Prozentsatz * Beitragsbemessungsgrundlage[RV], 2, MidpointRounding.AwayFromZero);
            // Each levy is its rate times the capped pension base, rounded to cents. Example:
            // 0.011 on 3000.00 gives 33.00. In pension mode that base is zero, so all three levies
            // are zero.
            U2 = Math.Round(u2Prozentsatz * Beitragsbemessungsgrundlage[RV], 2, MidpointRounding.AwayFromZero);
            U3 = Math.Round(u3Prozentsatz * Beitragsbemessungsgrundlage[RV], 2, MidpointRounding.AwayFromZero);
            UGesamt = U1 + U2 + U3;
            // Employer costs are gross plus employer contributions, Zuschlag and levies; employee
            // deductions, Kindergeld and Abzüge play no part.
            Lohnkosten = brutto + SozialversicherungGesamt[AGA] + Zuschlag1 + UGesamt;
        }

        /// <summary>
        /// Returns child benefit for the current period. An explicit amount wins and is returned as
        /// it stands, with no period scaling. Otherwise the amount is summed from the year's
        /// per-child rates and multiplied by the months in the period.
        /// </summary>
        private decimal KindergeldErmitteln()
        {
            decimal kiGeld = 0.00m; // Berechnungsergebnis
            // Any non-zero KindergeldBetrag is used as it is, so KindergeldZahl is ignored in that
            // case.
            if (kindergeldBetrag != 0)
            {
                kiGeld = kindergeldBetrag;
            }
            else
            {
                EStParameter eStParam = EStParameterProvider.Parameter(jahr);
                // The first three children each have their own rate, and every child from the
                // fourth on adds Kindergeld4. A count of zero or below gives 0.
                if (kindergeldZahl == 1)
                {
                    kiGeld = eStParam.Kindergeld1;
                }
                else if (kindergeldZahl == 2)
                {
                    kiGeld = eStParam.Kindergeld1 + eStParam.Kindergeld2;
                }
                else if (kindergeldZahl == 3)
                {
                    kiGeld = eStParam.Kindergeld1 + eStParam.Kindergeld2 + eStParam.Kindergeld3;
                }
                else if (kindergeldZahl >= 4)
                {
                    // Example: five children give Kindergeld1 + Kindergeld2 + Kindergeld3 + 2 ×
                    // Kindergeld4.
                    kiGeld = eStParam.Kindergeld1 + eStParam.Kindergeld2 + eStParam.Kindergeld3 + (kindergeldZahl - 3) * eStParam.Kindergeld4;
                }
                // Only yearly (12) and monthly (1) periods get child benefit; any other period
                // multiplies by 0.
                int monate = 0;
                if (lzz == NettolohnLZZ.Jahr)
                {
                    monate = 12;
                }
                else if (lzz == NettolohnLZZ.Monat)
                {
                    monate = 1;
                }
                kiGeld = monate * kiGeld;
            }
            return kiGeld;
        }

        /// <summary>
        /// Computes all contributions for the current entgelt. SV() always runs first with the
        /// regular rules, and pension mode or the transition zone then overwrite parts of its
        /// results. The totals at the end are summed from whatever the chosen path left in the
        /// arrays.
        /// </summary>
        void SVWeiche()
        {
            // SV() must run first: it sets the limits and rates that every later path reads.
            // SVVersorgungsbezüge also takes SV()'s ANAAGA totals as the full contribution.
            SV();
            if (alsVersorgungsbezug)
            {
                SVVersorgungsbezüge();
            }
            else
            {
                // The transition-zone branches apply only to wages above zero; outside every
                // branch the regular contributions from SV() stay.
                if (minijob && entgelt > decimal.Zero)
                {
                    // Converts entgelt to a 30-day month for the limit checks and formulas.
                    // Example: 350.00 over 7 days becomes 350 / 7 × 30 = 1500.00, while a 30-day
                    // period keeps its value. The change lasts only for this run.
                    entgelt = entgelt / bemessungszeitraum * _30;
                    // Übergangsbereich ab 2019 -> Entgelt je Monat
                    if (jahr > jahr2019 && jahr < 2022 && entgelt <= _1300)
                    {
                        // 2020 and 2021 up to 1300.00 a month use the 450 to 1300 formula.
                        SVMinijobAb2019Hj2();
                    }
                    else if (jahr == 2022 && !minijob2022AbOktober && entgelt <= _1300)
                    {
                        // 2022 before October keeps the same formula with the same 1300.00 upper
                        // limit.
                        SVMinijobAb2019Hj2();
                    }
                    else if (jahr == 2022 && minijob2022AbOktober && entgelt <= _1600)
                    {
                        // 2022 from October uses limits 520 and 1600.
                        SVMinijobAb2022Oktober();
                    }
                    else if (jahr == jahr2023 && entgelt <= _2000)
                    {
                        // 2023 uses SVMinijob with a lower limit of 520 and includes an entgelt of
                        // exactly 2000.00.
                        SVMinijob(_520, _2000);
                    }
                    else if (jahr == jahr2024 && entgelt < _2000)
                    {
                        // From 2024 the upper limit of 2000.00 is exclusive, so exactly 2000.00
                        // keeps the regular contributions.
                        SVMinijob(538m, _2000);
                    }
                    else if (jahr > jahr2024 && entgelt < _2000)
                    {
                        SVMinijob(556m, _2000);
                    }
                }
            }
            // The totals include the additional KV contribution and are always rebuilt here, so
            // they match whichever path filled the arrays.
            SozialversicherungGesamt[ANA] = Rentenversicherung[ANA] + Arbeitslosenversicherung[ANA] + Pflegeversicherung[ANA] + Krankenversicherung[ANA] + KVZusatzbeitrag[ANA];
            SozialversicherungGesamt[AGA] = Rentenversicherung[AGA] + Arbeitslosenversicherung[AGA] + Pflegeversicherung[AGA] + Krankenversicherung[AGA] + KVZusatzbeitrag[AGA];
            SozialversicherungGesamt[ANAAGA] = SozialversicherungGesamt[ANA] + SozialversicherungGesamt[AGA];
        }

        private void ParameterWeiche()
        {
            // Changing the year, Lzz, BisJuli2023 or Dezember2024 reloads the parameters and the
            // tax routine. Other inputs do not, and NettolohnLZZ is read here only for 2023 and
            // 2024.
            param = SVParameterProvider.Parameter(jahr);
            // SVParameter exposes the same object for callers.
            SVParameter = param;
            // LStWeiche gets the year and a second argument. That argument is 1 for 2023 before
            // July with a non-yearly period, 1 for 2024 unless the period is yearly or
            // Dezember2024 is set, and 0 in every other case.
            if (jahr == jahr2023 && bisJuli2023)
            {
                pap = PAP.LStWeiche(jahr2023, lzz != NettolohnLZZ.Jahr ? 1 : 0);
            }
            else if (jahr == jahr2024)
            {
                pap = PAP.LStWeiche(jahr2024, lzz == NettolohnLZZ.Jahr || dezember2024 ? 0 : 1);
            }
            else
            {
                pap = PAP.LStWeiche(jahr, 0);
            }
        }

        /// <summary>
        /// Regular contribution rules. Each yearly limit is prorated to the period and cut for
        /// other employment, entgelt is capped at that limit, and each share is computed per branch
        /// and rounded to cents.
        /// </summary>
        void SV()
        {
            // Yearly limits, indexed by bundesland.Ost, are prorated on a 360-day year. Example:
            // 90000.00 over 30 days gives 7500.00, and over 7 days 1750.00.
            Beitragsbemessungsgrenze[RV] = param.BBGRV[bundesland.Ost] / _360 * bemessungszeitraum;
            Beitragsbemessungsgrenze[AV] = param.BBGAV[bundesland.Ost] / _360 * bemessungszeitraum;
            Beitragsbemessungsgrenze[PV] = param.BBGPV[bundesland.Ost] / _360 * bemessungszeitraum;
            Beitragsbemessungsgrenze[KV] = param.BBGKV[bundesland.Ost] / _360 * bemessungszeitraum;
            // With other employment, each limit that the combined pay exceeds is scaled by this
            // job's share, while limits above the combined pay stay whole. Example: entgelt
            // 4000.00, other pay 6000.00 and a limit of 7500.00 give a share of 0.4, so the limit
            // becomes 3000.00.
            if (entgeltAndDV > decimal.Zero)
            {
                decimal hj = entgelt + entgeltAndDV;
                decimal av = entgelt / hj;
                if (hj > Beitragsbemessungsgrenze[RV])
                {
                    Beitragsbemessungsgrenze[RV] = Beitragsbemessungsgrenze[RV] * av;
                }
                if (hj > Beitragsbemessungsgrenze[AV])
                {
                    Beitragsbemessungsgrenze[AV] = Beitragsbemessungsgrenze[AV] * av;
                }
                if (hj > Beitragsbemessungsgrenze[PV])
                {
                    Beitragsbemessungsgrenze[PV] = Beitragsbemessungsgrenze[PV] * av;
                }
                if (hj > Beitragsbemessungsgrenze[KV])
                {
                    Beitragsbemessungsgrenze[KV] = Beitragsbemessungsgrenze[KV] * av;
                }
            }
            // The limits are rounded to cents only after the proration and the cut, so the two
            // steps are not rounded separately.
            Beitragsbemessungsgrenze[RV] = Math.Round(Beitragsbemessungsgrenze[RV], 2, MidpointRounding.AwayFromZero);
            Beitragsbemessungsgrenze[AV] = Math.Round(Beitragsbemessungsgrenze[AV], 2, MidpointRounding.AwayFromZero);
            Beitragsbemessungsgrenze[PV] = Math.Round(Beitragsbemessungsgrenze[PV], 2, MidpointRounding.AwayFromZero);
            Beitragsbemessungsgrenze[KV] = Math.Round(Beitragsbemessungsgrenze[KV], 2, MidpointRounding.AwayFromZero);
            Beitragssatz[RV] = param.BeitragssatzRV;
            Beitragssatz[AV] = param.BeitragssatzAV;
            Beitragssatz[KV] = param.BeitragssatzKV;
            // The care rate is the total for the chosen kind and period; the other three rates
            // come straight from param.
            Beitragssatz[PV] = GetBeitragssatzPVGesamt();
            // Each base is entgelt capped at its own limit; the RV base also drives the levies in
            // Ausgabe().
            Beitragsbemessungsgrundlage[RV] = entgelt > Beitragsbemessungsgrenze[RV] ? Beitragsbemessungsgrenze[RV] : entgelt;
            Beitragsbemessungsgrundlage[AV] = entgelt > Beitragsbemessungsgrenze[AV] ? Beitragsbemessungsgrenze[AV] : entgelt;
            Beitragsbemessungsgrundlage[PV] = entgelt > Beitragsbemessungsgrenze[PV] ? Beitragsbemessungsgrenze[PV] : entgelt;
            Beitragsbemessungsgrundlage[KV] = entgelt > Beitragsbemessungsgrenze[KV] ? Beitragsbemessungsgrenze[KV] : entgelt;
            // Arbeitgeber
            Rentenversicherung[AGA] = MitRV ? Math.Round(Beitragsbemessungsgrundlage[RV] * (Beitragssatz[RV] / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            // Pension and unemployment are split evenly. Half the rate is applied before rounding,
            // and the employee side copies the employer amount, so both sides match to the cent.
            Arbeitslosenversicherung[AGA] = MitAV ? Math.Round(Beitragsbemessungsgrundlage[AV] * (Beitragssatz[AV] / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            // Example for KV: a base of 3000.00 and a rate of 0.146 give 219.00 for each side.
            if (jahr < jahr2019)
            {
                Krankenversicherung[AGA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * (Beitragssatz[KV] / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                KVZusatzbeitrag[AGA] = decimal.Zero;
            }
            else
            {
                Krankenversicherung[AGA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * (Beitragssatz[KV] / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                // From 2019 the additional contribution is halved: a kvz of 0.017 on 3000.00 gives
                // 25.50 each.
                KVZusatzbeitrag[AGA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * (kvz / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            }
            // Pflegeversicherung Arbeitgeber
            decimal aV = GetBeitragssatzPVArbeitgeber();
            // The employer care rate has its own lookup because it is not always half the total.
            Pflegeversicherung[AGA] = MitPV ? Math.Round(Beitragsbemessungsgrundlage[PV] * aV, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            // Arbeitnehmer
            Rentenversicherung[ANA] = MitRV ? Rentenversicherung[AGA] : decimal.Zero;
            // The flag is checked again, so a cleared flag zeroes the employee side as well.
            Arbeitslosenversicherung[ANA] = MitAV ? Arbeitslosenversicherung[AGA] : decimal.Zero;
            if (jahr < jahr2019)
            {
                Krankenversicherung[ANA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * (Beitragssatz[KV] / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                // Before 2019 the employee pays the whole additional contribution, for example
                // 51.00 on 3000.00 at 0.017, while the employer's part was set to zero above.
                KVZusatzbeitrag[ANA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * kvz, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            }
            else
            {
                Krankenversicherung[ANA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * (Beitragssatz[KV] / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                KVZusatzbeitrag[ANA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * (kvz / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            }
            // The employee carries the total care rate minus the employer rate. Example: 0.034
            // total and 0.017 for the employer leave 0.017; any lower employer rate raises the
            // employee part by the same amount.
            decimal aN = Beitragssatz[PV] - aV;
            Pflegeversicherung[ANA] = MitPV ? Math.Round(Beitragsbemessungsgrundlage[PV] * aN, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            // Beiträge Gesamt AN + AG
            Rentenversicherung[ANAAGA] = Rentenversicherung[ANA] + Rentenversicherung[AGA];
            Arbeitslosenversicherung[ANAAGA] = Arbeitslosenversicherung[ANA] + Arbeitslosenversicherung[AGA];
            Pflegeversicherung[ANAAGA] = Pflegeversicherung[ANA] + Pflegeversicherung[AGA];
            Krankenversicherung[ANAAGA] = Krankenversicherung[ANA] + Krankenversicherung[AGA];
            KVZusatzbeitrag[ANAAGA] = KVZusatzbeitrag[ANA] + KVZusatzbeitrag[AGA];
        }

        /// <summary>
        /// Picks the total care rate by period: older rules before 2023, newer rules after 2023.
        /// For 2023, a yearly period averages both halves, and other periods choose by BisJuli2023.
        /// </summary>
        private decimal GetBeitragssatzPVGesamt()
        {
            if (jahr < jahr2023)
            {
                return GetBeitragssatzPVGesamtBisJuli2023();
            }

            if (jahr == jahr2023)
            {
                // Example: rates of 0.0305 and 0.034 average to 0.03225 for a yearly 2023
                // calculation.
                if (Lzz.Equals(NettolohnLZZ.Jahr))
                {
                    decimal bisJuli = GetBeitragssatzPVGesamtBisJuli2023();
                    decimal abJuli = GetBeitragssatzPVGesamtAbJuli2023();
                    return (bisJuli + abJuli) / 2m;
                }
                else if (bisJuli2023)
                {
                    return GetBeitragssatzPVGesamtBisJuli2023();
                }
                else
                {
                    return GetBeitragssatzPVGesamtAbJuli2023();
                }
            }

            return GetBeitragssatzPVGesamtAbJuli2023();

        }

        /// <summary>
        /// Before July 2023 there are two rates: PV2 for the childless surcharge and PV1 for every
        /// other kind.
        /// </summary>
        private decimal GetBeitragssatzPVGesamtBisJuli2023()
        {
            if (PflegeversicherungArt == KompaktRechner.Domain.Pflegeversicherung.MIT_ZUSCHLAG_FÜR_KINDERLOSE)
            {
                return param.BeitragssatzPV2;
            }
            return param.BeitragssatzPV1;
        }

        /// <summary>
        /// After July 2023 the rate comes from a table indexed by the care kind's integer value.
        /// </summary>
        private decimal GetBeitragssatzPVGesamtAbJuli2023()
        {
            return param.BeitragssatzPV[(int)PflegeversicherungArt];
        }

        /// <summary>
        /// Employer care rate with the same period rules as GetBeitragssatzPVGesamt, including the
        /// averaging for a yearly 2023 period.
        /// </summary>
        private decimal GetBeitragssatzPVArbeitgeber()
        {
            if (jahr < jahr2023)
            {
                return GetBeitragssatzPVArbeitgeberBisJuli2023();
            }

            if (jahr == jahr2023)
            {
                if (Lzz.Equals(NettolohnLZZ.Jahr))
                {
                    decimal bisJuli = GetBeitragssatzPVArbeitgeberBisJuli2023();
                    decimal abJuli = GetBeitragssatzPVArbeitgeberAbJuli2023();
                    return (bisJuli + abJuli) / 2m;
                }
                else if (bisJuli2023)
                {
                    return GetBeitragssatzPVArbeitgeberBisJuli2023();
                }
                else
                {
                    return GetBeitragssatzPVArbeitgeberAbJuli2023();
                }
            }

            return GetBeitragssatzPVArbeitgeberAbJuli2023();
        }

        /// <summary>
        /// Employer share of the base rate subtracted from the base rate. SVMinijob applies it to
        /// the employee's reduced base.
        /// </summary>
        private decimal GetBeitragssatzPVBasisArbeitnehmer()
        {
            return GetBeitragssatzPVBasisGesamt() - GetBeitragssatzPVArbeitgeber();
        }

        /// <summary>
        /// Base care rate without surcharge or discount, chosen with the same period rules as the
        /// total rate.
        /// </summary>
        private decimal GetBeitragssatzPVBasisGesamt()
        {
            if (jahr < jahr2023)
            {
                return GetBeitragssatzPVBasisBisJuli2023();
            }

            if (jahr == jahr2023)
            {
                if (Lzz.Equals(NettolohnLZZ.Jahr))
                {
                    decimal bisJuli = GetBeitragssatzPVBasisBisJuli2023();
                    decimal abJuli = GetBeitragssatzPVBasisAbJuli2023();
                    return (bisJuli + abJuli) / 2m;
                }
                else if (bisJuli2023)
                {
                    return GetBeitragssatzPVBasisBisJuli2023();
                }
                else
                {
                    return GetBeitragssatzPVBasisAbJuli2023();
                }
            }

            return GetBeitragssatzPVBasisAbJuli2023();
        }

        private decimal GetBeitragssatzPVBasisBisJuli2023()
        {
            return param.BeitragssatzPV1;
        }

        /// <summary>
        /// Entry 1 of the post-July table serves as the base rate; surcharges and discounts are
        /// measured against it.
        /// </summary>
        private decimal GetBeitragssatzPVBasisAbJuli2023()
        {
            return param.BeitragssatzPV[1];
        }

        /// <summary>
        /// Surcharge or discount relative to the base rate, with the same period rules.
        /// </summary>
        private decimal GetBeitragssatzPVZuschlag()
        {
            if (jahr < jahr2023)
            {
                return GetBeitragssatzPVZuschlagBisJuli2023();
            }

            if (jahr == jahr2023)
            {
                if (Lzz.Equals(NettolohnLZZ.Jahr))
                {
                    decimal bisJuli = GetBeitragssatzPVZuschlagBisJuli2023();
                    decimal abJuli = GetBeitragssatzPVZuschlagAbJuli2023();
                    return (bisJuli + abJuli) / 2m;
                }
                else if (bisJuli2023)
                {
                    return GetBeitragssatzPVZuschlagBisJuli2023();
                }
                else
                {
                    return GetBeitragssatzPVZuschlagAbJuli2023();
                }
            }

            return GetBeitragssatzPVZuschlagAbJuli2023();
        }

        private decimal GetBeitragssatzPVZuschlagBisJuli2023()
        {
            return param.BeitragssatzPV2 - param.BeitragssatzPV1;
        }

        /// <summary>
        /// The result is negative when the chosen kind's rate is below entry 1, and zero when the
        /// kind is entry 1 itself. SVMinijob adds it, so a discount lowers the employee share.
        /// </summary>
        private decimal GetBeitragssatzPVZuschlagAbJuli2023()
        {
            decimal bBasis = param.BeitragssatzPV[1];
            decimal bZuschlag = param.BeitragssatzPV[(int)PflegeversicherungArt];
            return bZuschlag - bBasis;
        }

        /// <summary>
        /// Example: a PV1 of 0.0305 gives 0.01525 where PVS is not 1, and 0.01025 where it is. The
        /// employee share then carries 0.005 more.
        /// </summary>
        private decimal GetBeitragssatzPVArbeitgeberBisJuli2023()
        {
            if (bundesland.PVS != 1)
            {
                return param.BeitragssatzPV1 / _2;
            }
            return (param.BeitragssatzPV1 - 0.01m) / _2;
        }

        /// <summary>
        /// From July 2023 the employer rates come from tables indexed by care kind, with a separate
        /// table where PVS is 1.
        /// </summary>
        private decimal GetBeitragssatzPVArbeitgeberAbJuli2023()
        {
            int aV = (int)PflegeversicherungArt;
            if (bundesland.PVS != 1)
            {
                // übriges Bundesgebiet
                return param.BeitragssatzPVAG[aV];
            }
            // Sachsen
            return param.BeitragssatzPVAGSachsen[aV];
        }

        /// <summary>
        /// Pension-payment contributions. No pension or unemployment contributions and no employer
        /// shares arise, and the recipient pays the full KV, additional KV and care amounts. Those
        /// amounts start from the ANAAGA totals that SV() just computed on the same capped base.
        /// </summary>
        void SVVersorgungsbezüge()
        {
            // The zero bases also zero the levies computed from the RV base in Ausgabe().
            Beitragsbemessungsgrundlage[RV] = decimal.Zero;
            Beitragsbemessungsgrundlage[AV] = decimal.Zero;
            Beitragsbemessungsgrundlage[PV] = entgelt > Beitragsbemessungsgrenze[PV] ? Beitragsbemessungsgrenze[PV] : entgelt;
            Beitragsbemessungsgrundlage[KV] = entgelt > Beitragsbemessungsgrenze[KV] ? Beitragsbemessungsgrenze[KV] : entgelt;
            Rentenversicherung[AGA] = decimal.Zero;
            Arbeitslosenversicherung[AGA] = decimal.Zero;
            Krankenversicherung[AGA] = decimal.Zero;
            KVZusatzbeitrag[AGA] = decimal.Zero;
            Pflegeversicherung[AGA] = decimal.Zero;
            Rentenversicherung[ANA] = decimal.Zero;
            Arbeitslosenversicherung[ANA] = decimal.Zero;
            // SV()'s combined employee and employer total becomes the recipient's share, since it
            // was computed on the same capped base.
            Krankenversicherung[ANA] = MitKV ? Krankenversicherung[ANAAGA] : decimal.Zero;
            KVZusatzbeitrag[ANA] = MitKV ? KVZusatzbeitrag[ANAAGA] : decimal.Zero;
            Pflegeversicherung[ANA] = MitPV ? Pflegeversicherung[ANAAGA] : decimal.Zero;

            // Before 2020 there is a threshold: at or below it KV and care drop to zero, and above
            // it the full amount is due. It is prorated from 155.75 a month, so 30 days give
            // 155.75 and 7 days give 36.34.
            if (jahr < jahr2020)
            {
                // bis 2019 Freigrenze für Betriebsrenten, darunter entfallen KV/PV
                decimal betr2019 = Math.Round(155.75m / _30 * bemessungszeitraum, 2, MidpointRounding.AwayFromZero);
                if (entgelt <= betr2019)
                {
                    // unterhalb der Freigrenze KV/PV = 0
                    Krankenversicherung[ANA] = decimal.Zero;
                    KVZusatzbeitrag[ANA] = decimal.Zero;
                    Pflegeversicherung[ANA] = decimal.Zero;
                }
            }
            else
            {
                // Freibetrag für Betriebsrenten vom Versorgungsbezug abziehen
                decimal betrRentBeitrFrei = Math.Round(SVParameter.BetriebsrentenFB / _30 * bemessungszeitraum, 2, MidpointRounding.AwayFromZero);
                // From 2020 an allowance is deducted from the KV base, and the base never exceeds
                // the limit minus that allowance. Example: an allowance of 150.00 over 30 days and
                // a payment of 400.00 give a base of 250.00, and a payment of 120.00 gives 0.
                Beitragsbemessungsgrundlage[KV] = entgelt > Beitragsbemessungsgrenze[KV] - betrRentBeitrFrei
                    ? Beitragsbemessungsgrenze[KV] - betrRentBeitrFrei : Math.Max(entgelt - betrRentBeitrFrei, decimal.Zero);
                // KV and the additional contribution are recomputed at the full rates on the
                // reduced base.
                Krankenversicherung[ANA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * Beitragssatz[KV], 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                KVZusatzbeitrag[ANA] = MitKV ? Math.Round(Beitragsbemessungsgrundlage[KV] * kvz, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                // Care keeps the amount on the unreduced base and drops to zero only when the
                // payment does not exceed the allowance.
                if (entgelt <= betrRentBeitrFrei)
                {
                    Pflegeversicherung[ANA] = decimal.Zero;
                }
            }
            // Beiträge Gesamt AN + AG
            Rentenversicherung[ANAAGA] = Rentenversicherung[ANA] + Rentenversicherung[AGA];
            Arbeitslosenversicherung[ANAAGA] = Arbeitslosenversicherung[ANA] + Arbeitslosenversicherung[AGA];
            Pflegeversicherung[ANAAGA] = Pflegeversicherung[ANA] + Pflegeversicherung[AGA];
            Krankenversicherung[ANAAGA] = Krankenversicherung[ANA] + Krankenversicherung[AGA];
            KVZusatzbeitrag[ANAAGA] = KVZusatzbeitrag[ANA] + KVZusatzbeitrag[AGA];
        }

        /// <summary>
        /// Applies half the rate and rounds to whole cents half away from zero. Example: 1000.00 at
        /// 0.186 gives 93.00, and 333.33 gives 3099.969 cents, rounded to 31.00. Callers double it
        /// for the total, so every total is exactly twice a rounded half.
        /// </summary>
        private decimal BeitragAnteiligGerundet(decimal bemessungsgrundlage, decimal beitragssatz)
        {
            decimal beitragssatzAnteilig = beitragssatz / _2;
            return Math.Round(bemessungsgrundlage * beitragssatzAnteilig * HUNDERT, 0, MidpointRounding.AwayFromZero) / HUNDERT;
        }

        /// <summary>
        /// Full-rate counterpart of BeitragAnteiligGerundet with the same cent rounding.
        /// </summary>
        private decimal BeitragGerundet(decimal bemessungsgrundlage, decimal beitragssatz)
        {
            return Math.Round(bemessungsgrundlage * beitragssatz * HUNDERT, 0, MidpointRounding.AwayFromZero) / HUNDERT;
        }

        /// <summary>
        /// Transition-zone contributions between untereGrenze and obereGrenze on the monthly
        /// entgelt. The total uses a reduced base bem, and the employee share uses a separate base
        /// bemG that rises from zero at the lower limit. The employer share is the total minus the
        /// employee share.
        /// </summary>
        void SVMinijob(decimal untereGrenze, decimal obereGrenze)
        {
            decimal faktor = param.Faktor;
            decimal entg = entgelt;       // auf Monat umgerechnetes Entgelt
            decimal bem;      // Bemessungsgrundlage mithilfe von Faktor F
            // At or below the lower limit the base is entgelt times the factor. Above it, the
            // formula rises linearly and reaches obereGrenze exactly at entgelt = obereGrenze.
            // Example with 520 and 2000, an assumed factor of 0.7 and entgelt 1000: 364 +
            // (1.351351 − 0.245946) × 480 ≈ 894.59.
            if (entg <= untereGrenze)
            {
                // bis zur unteren Grenze: Entgelt * Faktor
                bem = entg * faktor;
            }
            else
            {
                // im Übergangsbereich gilt die folgende Formel
                bem = faktor * untereGrenze + (obereGrenze / (obereGrenze - untereGrenze) - (untereGrenze / (obereGrenze - untereGrenze)) * faktor) * (entg - untereGrenze);
            }
            // The monthly base is scaled back to the period's days and rounded to cents; for a
            // 30-day period it stays unchanged.
            bem = Math.Round(bem * bemessungszeitraum / _30 * HUNDERT, 0, MidpointRounding.AwayFromZero) / HUNDERT;
            Beitragsbemessungsgrundlage[RV] = bem;
            Beitragsbemessungsgrundlage[AV] = bem;
            Beitragsbemessungsgrundlage[PV] = bem;
            Beitragsbemessungsgrundlage[KV] = bem;
            // sv-pf. Bruttoentgelt (IAG)
            Rentenversicherung[ANAAGA] = MitRV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[RV], Beitragssatz[RV]) : decimal.Zero;
            // Totals are twice the rounded half-share, on the full care rate including any
            // surcharge.
            Arbeitslosenversicherung[ANAAGA] = MitAV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[AV], Beitragssatz[AV]) : decimal.Zero;
            Krankenversicherung[ANAAGA] = MitKV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[KV], Beitragssatz[KV]) : decimal.Zero;
            KVZusatzbeitrag[ANAAGA] = MitKV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[KV], kvz) : decimal.Zero;
            Pflegeversicherung[ANAAGA] = MitPV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[PV], Beitragssatz[PV]) : decimal.Zero;

            // beitragspflichtige Einnahme für den Arbeitnehmeranteil
            decimal bemG;
            // The employee base is zero at or below the lower limit and reaches obereGrenze at the
            // upper one. Example: 2000 / 1480 × 480 ≈ 648.65 for an entgelt of 1000.
            if (entg <= untereGrenze)
            {
                // kein Arbeitnehmeranteil bis zur unteren Grenze
                bemG = decimal.Zero;
            }
            else
            {
                bemG = obereGrenze / (obereGrenze - untereGrenze) * (entg - untereGrenze);
            }
            // Scaled to the period and rounded just like bem.
            bemG = Math.Round(bemG * bemessungszeitraum / _30 * HUNDERT, 0, MidpointRounding.AwayFromZero) / HUNDERT;
            // g-berücks. Bruttoentgelt (GAN)
            Rentenversicherung[ANA] = MitRV ? BeitragAnteiligGerundet(bemG, Beitragssatz[RV]) : decimal.Zero;
            Arbeitslosenversicherung[ANA] = MitAV ? BeitragAnteiligGerundet(bemG, Beitragssatz[AV]) : decimal.Zero;
            Krankenversicherung[ANA] = MitKV ? BeitragAnteiligGerundet(bemG, Beitragssatz[KV]) : decimal.Zero;
            KVZusatzbeitrag[ANA] = MitKV ? BeitragAnteiligGerundet(bemG, kvz) : decimal.Zero;
            // Care for the employee: the employee's part of the base rate applies on bemG, and any
            // surcharge or discount is added on top.
            if (MitPV)
            {
                decimal beitragssatz = GetBeitragssatzPVBasisArbeitnehmer();
                Pflegeversicherung[ANA] = BeitragGerundet(bemG, beitragssatz);
                if (PflegeversicherungArt != KompaktRechner.Domain.Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE)
                {
                    decimal beitragssatzZuschlag = GetBeitragssatzPVZuschlag();
                    // The surcharge or discount uses the full base bem, not bemG, and is negative
                    // for discount kinds.
                    Pflegeversicherung[ANA] += BeitragGerundet(bem, beitragssatzZuschlag);
                }
                // A discount larger than the base employee amount would make the share negative,
                // so it is floored at zero and the employer side, computed as total minus
                // employee, absorbs the rest.
                if (Pflegeversicherung[ANA] < decimal.Zero)
                {
                    Pflegeversicherung[ANA] = decimal.Zero;
                }
            }
            else
            {
                Pflegeversicherung[ANA] = decimal.Zero;
            }

            // g-berücks. Bruttoentgelt (GAG)
            Rentenversicherung[AGA] = Rentenversicherung[ANAAGA] - Rentenversicherung[ANA];
            // Because the employer share is derived by subtraction, the rounding differences land
            // on the employer and the employee plus employer amounts equal the rounded total.
            Arbeitslosenversicherung[AGA] = Arbeitslosenversicherung[ANAAGA] - Arbeitslosenversicherung[ANA];
            Pflegeversicherung[AGA] = Pflegeversicherung[ANAAGA] - Pflegeversicherung[ANA];
            Krankenversicherung[AGA] = Krankenversicherung[ANAAGA] - Krankenversicherung[ANA];
            KVZusatzbeitrag[AGA] = KVZusatzbeitrag[ANAAGA] - KVZusatzbeitrag[ANA];
        }

        /// <summary>
        /// Transition zone for 2022 from October, with fixed limits 520 and 1600 and a fixed
        /// factor. The structure matches SVMinijob, except for the care calculation for the
        /// employee.
        /// </summary>
        void SVMinijobAb2022Oktober()
        {
            decimal faktor = 0.7009m;
            decimal entg = entgelt;
            decimal bem;
            if (entg <= _520)
            {
                bem = entg * faktor;
            }
            else
            {
                // At 1600 the base equals 1600. Example for entgelt 1000: 364.468 + (1.481481 −
                // 0.337470) × 480 ≈ 913.59.
                bem = faktor * _520 + (_1600 / (_1600 - _520) - _520 / (_1600 - _520) * faktor) * (entg - _520);
            }
            bem = Math.Round(bem * bemessungszeitraum / _30 * HUNDERT, 0, MidpointRounding.AwayFromZero) / HUNDERT;
            Beitragsbemessungsgrundlage[RV] = bem;
            Beitragsbemessungsgrundlage[AV] = bem;
            Beitragsbemessungsgrundlage[PV] = bem;
            Beitragsbemessungsgrundlage[KV] = bem;
            // sv-pf. Bruttoentgelt (IAG)
            Rentenversicherung[ANAAGA] = MitRV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[RV], Beitragssatz[RV]) : decimal.Zero;
            Arbeitslosenversicherung[ANAAGA] = MitAV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[AV], Beitragssatz[AV]) : decimal.Zero;
            Krankenversicherung[ANAAGA] = MitKV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[KV], Beitragssatz[KV]) : decimal.Zero;
            KVZusatzbeitrag[ANAAGA] = MitKV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[KV], kvz) : decimal.Zero;
            Pflegeversicherung[ANAAGA] = MitPV ? _2 * BeitragAnteiligGerundet(Beitragsbemessungsgrundlage[PV], Beitragssatz[PV]) : decimal.Zero;

            // beitragspflichtige Einnahme für den Arbeitnehmeranteil
            decimal bemG;
            if (entg <= _520)
            {
                bemG = decimal.Zero;
            }
            else
            {
                // Example: 1600 / 1080 × 480 ≈ 711.11 for an entgelt of 1000.
                bemG = _1600 / (_1600 - _520) * (entg - _520);
            }
            bemG = Math.Round(bemG * bemessungszeitraum / _30 * HUNDERT, 0, MidpointRounding.AwayFromZero) / HUNDERT;
            // g-berücks. Bruttoentgelt (GAN)
            Rentenversicherung[ANA] = MitRV ? BeitragAnteiligGerundet(bemG, Beitragssatz[RV]) : decimal.Zero;
            Arbeitslosenversicherung[ANA] = MitAV ? BeitragAnteiligGerundet(bemG, Beitragssatz[AV]) : decimal.Zero;
            Krankenversicherung[ANA] = MitKV ? BeitragAnteiligGerundet(bemG, Beitragssatz[KV]) : decimal.Zero;
            KVZusatzbeitrag[ANA] = MitKV ? BeitragAnteiligGerundet(bemG, kvz) : decimal.Zero;
            decimal beitragssatz;
            if (MitPV)
            {
                // The employee base care rate is half of PV1, plus 0.005 where PVS is 1. The
                // surcharge PV2 − PV1 is added on bem unless the kind is
                // OHNE_ZUSCHLAG_FÜR_KINDERLOSE, and no zero floor follows here.
                beitragssatz = param.BeitragssatzPV1 / 2;
                if (Bundesland.PVS == 1)
                {
                    // PVSachsen
                    beitragssatz += 0.005m;
                }
                Pflegeversicherung[ANA] = BeitragGerundet(bemG, beitragssatz);
                if (PflegeversicherungArt != KompaktRechner.Domain.Pflegeversicherung.OHNE_ZUSCHLAG_FÜR_KINDERLOSE)
                {
                    Pflegeversicherung[ANA] += BeitragGerundet(bem, param.BeitragssatzPV2 - param.BeitragssatzPV1);
                }
            }
            else
            {
                Pflegeversicherung[ANA] = decimal.Zero;
            }

            // g-berücks. Bruttoentgelt (GAG)
            Rentenversicherung[AGA] = Rentenversicherung[ANAAGA] - Rentenversicherung[ANA];
            // The employer share is again the total minus the employee share.
            Arbeitslosenversicherung[AGA] = Arbeitslosenversicherung[ANAAGA] - Arbeitslosenversicherung[ANA];
            Pflegeversicherung[AGA] = Pflegeversicherung[ANAAGA] - Pflegeversicherung[ANA];
            Krankenversicherung[AGA] = Krankenversicherung[ANAAGA] - Krankenversicherung[ANA];
            KVZusatzbeitrag[AGA] = KVZusatzbeitrag[ANAAGA] - KVZusatzbeitrag[ANA];
        }

        /// <summary>
        /// Transition zone for 2020, 2021 and 2022 before October, with limits 450 and 1300 and the
        /// factor from param. Only the totals are recomputed here; the employer shares stay as SV()
        /// left them.
        /// </summary>
        void SVMinijobAb2019Hj2()
        {
            // At entgelt 1300 the formula below gives a base of exactly 1300, and at 450 it gives
            // factor × 450.
            decimal faktor = param.Faktor;
            decimal entg = entgelt;
            decimal bem;
            if (entg <= _450)
            {
                bem = entg * faktor;
            }
            else
            {
                // Übergangsbereich über 450 € bis 1300 €
                bem = faktor * _450 + (_1300 / (_1300 - _450) - _450 / (_1300 - _450) * faktor) * (entg - _450);
            }
            // Scaled to the period and rounded straight to cents, which matches the ×100 form used
            // elsewhere.
            bem = Math.Round(bem * bemessungszeitraum / _30, 2, MidpointRounding.AwayFromZero);
            Beitragsbemessungsgrundlage[RV] = bem;
            Beitragsbemessungsgrundlage[AV] = bem;
            Beitragsbemessungsgrundlage[PV] = bem;
            Beitragsbemessungsgrundlage[KV] = bem;
            // sv-pf. Bruttoentgelt (IAG)
            Rentenversicherung[ANAAGA] = MitRV ? _2 * Math.Round(Beitragsbemessungsgrundlage[RV] * Beitragssatz[RV] / _2, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            // Each total is twice the half-share rounded to cents, using the total care rate.
            Arbeitslosenversicherung[ANAAGA] = MitAV ? _2 * Math.Round(Beitragsbemessungsgrundlage[AV] * Beitragssatz[AV] / _2, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            Krankenversicherung[ANAAGA] = MitKV ? _2 * Math.Round(Beitragsbemessungsgrundlage[KV] * (Beitragssatz[KV] / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            KVZusatzbeitrag[ANAAGA] = MitKV ? _2 * Math.Round(Beitragsbemessungsgrundlage[KV] * (kvz / _2), 2, MidpointRounding.AwayFromZero) : decimal.Zero;
            Pflegeversicherung[ANAAGA] = MitPV ? _2 * Math.Round(Beitragsbemessungsgrundlage[PV] * Beitragssatz[PV] / _2, 2, MidpointRounding.AwayFromZero) : decimal.Zero;

            // g-berücks. Bruttoentgelt (GAN)
            Rentenversicherung[ANA] = Rentenversicherung[ANAAGA] - Rentenversicherung[AGA];
            // The employer shares are not recomputed here: the values SV() computed from the
            // entgelt before the monthly conversion, capped by the limits, stay in place. Each
            // employee share is the total minus that employer share.
            Arbeitslosenversicherung[ANA] = Arbeitslosenversicherung[ANAAGA] - Arbeitslosenversicherung[AGA];
            Pflegeversicherung[ANA] = Pflegeversicherung[ANAAGA] - Pflegeversicherung[AGA];
            Krankenversicherung[ANA] = Krankenversicherung[ANAAGA] - Krankenversicherung[AGA];
            KVZusatzbeitrag[ANA] = KVZusatzbeitrag[ANAAGA] - KVZusatzbeitrag[AGA];
        }
    }
}
