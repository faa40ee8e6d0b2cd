/*
 * Computes the tariff income tax for a taxable income, year and tariff by stepping the income like
 * printed tables. The income per share is floored to the year's table step, for some years shifted
 * into the step, and passed with the year to the shared Tarifweiche. From the switch's results it
 * derives tax, marginal and average rate, basic allowance and the table range holding the income.
 * For 1993, 1994 and 1995 it also looks up a relief amount from hard-coded bracket tables. Setters
 * and Ausgabe(EinkommensteuertarifeEingabe) both end in the private Ausgabe, which recomputes
 * every output.
 */
using System;
using KompaktRechner.Core.ESt;
using KompaktRechner.Domain;

namespace KompaktRechner.Rechner.Einkommensteuertarife
{
    /// <summary>
    /// Eingabe für den Rechner „Einkommensteuertarife".
    /// </summary>
    public sealed class EinkommensteuertarifeEingabe
    {
        public decimal ZvEk { get; set; }
        public int Jahr { get; set; } = 2025;
        public Tarif Tarif { get; set; } = Tarif.Grundtarif;
    }

    /// <summary>
    /// Einkommensteuertarife — berechnet die tarifliche Einkommensteuer laut Tabelle.
    /// </summary>
    public sealed class Einkommensteuertarife
    {
        /// <summary>
        /// These bounds feed only the display name here. Ausgabe does not check jahr against them.
        /// </summary>
        public const int MIN_JAHR = 1958;
        public const int MAX_JAHR = 2025;
        public static readonly string Name = "Einkommensteuertarife " + MIN_JAHR + " - " + MAX_JAHR;

        #region Felder Eingabe

        private decimal zvek;
        private int jahr;
        private Tarif tarif;
        /// <summary>
        /// This object is created once and reused by every recompute. Its result properties always
        /// reflect the last Weiche call.
        /// </summary>
        private readonly Core.ESt.Tarifweiche weiche;

        #endregion

        #region Eingaben

        /// <summary>
        /// Each setter stores its value and then immediately recomputes all outputs.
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

        #endregion

        #region Ausgabe

        /// <summary>
        /// Only the private Ausgabe writes these. TabelleVon and TabelleBis carry a range only when
        /// MitTabelle is true, and are 0 otherwise.
        /// </summary>
        public string Tarifinfo { get; private set; }
        public decimal Einkommensteuer { get; private set; }
        public decimal Durchschnittsbelastung { get; private set; }
        public decimal Grenzbelastung { get; private set; }
        public decimal Grundfreibetrag { get; private set; }

        public bool MitTabelle { get; private set; }
        public decimal TabelleVon { get; private set; }
        public decimal TabelleBis { get; private set; }

        /// <summary>
        /// upZTAB refreshes these on every recompute. Outside 1993 to 1995, MitZusatzTabelle is
        /// false and GemilderteEinkommensteuer is 0.
        /// </summary>
        public bool MitZusatzTabelle { get; private set; }
        public string ZusatzTabelleBeschriftung { get; private set; }
        public decimal GemilderteEinkommensteuer { get; private set; }

        #endregion

        public Einkommensteuertarife()
            : this(new EinkommensteuertarifeEingabe())
        {
        }

        public Einkommensteuertarife(EinkommensteuertarifeEingabe eingabe)
        {
            // The switch must exist before the first Ausgabe, because Ausgabe uses it right away.
            weiche = new Core.ESt.Tarifweiche();
            Ausgabe(eingabe);
        }

        /// <summary>
        /// Copies all three inputs into the fields first, so the computation runs once instead of
        /// once per setter.
        /// </summary>
        public void Ausgabe(EinkommensteuertarifeEingabe eingabe)
        {
            zvek = eingabe.ZvEk;
            jahr = eingabe.Jahr;
            tarif = eingabe.Tarif;
            Ausgabe();
        }

        private void Ausgabe()
        {
            // Per-share income. upZTAB receives this raw value, while the tariff lookup below
            // receives the floored and shifted value.
            var erwerb = zvek / tarif.Splitting;

            // Zusatztabelle für 1993, 1994, 1995
            upZTAB(erwerb);

            // Abrundung des Erwerbsbetrags + 27 für 2001 bzw. 18 für 2002 und 2003
            var tabstufe = 1m;
            // Table step by year: through 1980 it is 30 below 48000 per share and 60 from there,
            // 1981 to 2001 it is 54, 2002 and 2003 it is 36, and from 2004 on it is 1. Example for
            // 2002: 20000 / 36 floors to 555, giving 555 × 36 = 19980.
            if (jahr <= 1980)
            {
                if (erwerb < 48000)
                {
                    tabstufe = 30m;
                }
                else
                {
                    tabstufe = 60m;
                }
            }
            else if (jahr <= 2001)
            {
                tabstufe = 54m;
            }
            else if (jahr <= 2003)
            {
                tabstufe = 36m;
            }
            else if (jahr >= 2004)
            {
                tabstufe = 1m;
            }
            erwerb = Math.Floor(erwerb / tabstufe) * tabstufe;

            // Tabelle
            if (jahr < 2004)
            {
                // Range of total income covered by the table row. In the 2002 example with
                // Splitting 1, the row runs from 19980 to 19980 + 36 - 1 = 20015. With Splitting
                // 2, both bounds scale, giving 39960 to 40031.
                MitTabelle = true;
                TabelleVon = erwerb * tarif.Splitting;
                TabelleBis = erwerb * tarif.Splitting + tabstufe * tarif.Splitting - 1;
            }
            else
            {
                MitTabelle = false;
                TabelleVon = 0m;
                TabelleBis = 0m;
            }

            // Erwerb ergänzen
            if (jahr == 2001)
            {
                // The added amount is half the step, so 2001 (half of 54) and 2002/2003 (half of
                // 36) take the tax at the row's middle. All other stepped years use the row's
                // lower bound. Continuing the 2002 example: 19980 + 18 = 19998.
                erwerb += 27;
            }
            else if (jahr == 2002 || jahr == 2003)
            {
                erwerb += 18;
            }

            // The switch receives the floored and possibly shifted per-share amount together with
            // the year. Its results are read immediately below.
            weiche.Weiche(erwerb, jahr);

            // The tax per share is multiplied by Splitting and rounded to cents away from zero.
            // The marginal rate arrives in percent and is stored as a fraction.
            Einkommensteuer = Math.Round(weiche.Einkommensteuer * tarif.Splitting, 2, MidpointRounding.AwayFromZero);
            Grenzbelastung = weiche.Grenzbelastung / 100;
            Tarifinfo = weiche.Tarifinfo;
            Grundfreibetrag = weiche.Grundfreibetrag * tarif.Splitting;

            // An income of zero or below gives 0 instead of dividing.
            if (zvek > 0)
            {
                Durchschnittsbelastung = Einkommensteuer / zvek;
            }
            else
            {
                Durchschnittsbelastung = 0m;
            }

            // With zero tax before 2004, the step range computed above is replaced by 0 up to one
            // below the basic allowance for the whole income. Example: a per-share allowance of
            // 5616 with Splitting 2 gives Grundfreibetrag 11232 and a row from 0 to 11231.
            if (Einkommensteuer == 0m && jahr < 2004)
            {
                TabelleVon = 0m;
                TabelleBis = Grundfreibetrag - 1;
            }
        }

        /// <summary>
        /// Relies on tarif already being set, since the table amounts are per share and are
        /// multiplied by Splitting here. For other years steuerzusatz stays 0, so the label reads
        /// the normal text while MitZusatzTabelle is false.
        /// </summary>
        private void upZTAB(decimal erwerb)
        {
            decimal steuerzusatz = 0m;
            MitZusatzTabelle = false;
            if (jahr == 1993)
            {
                steuerzusatz = ZTAB1993(erwerb);
                MitZusatzTabelle = true;
            }
            else if (jahr == 1994)
            {
                steuerzusatz = ZTAB1994(erwerb);
                MitZusatzTabelle = true;
            }
            else if (jahr == 1995)
            {
                steuerzusatz = ZTAB1995(erwerb);
                MitZusatzTabelle = true;
            }
            GemilderteEinkommensteuer = steuerzusatz * tarif.Splitting;
            // For Splitting 1 or 2, the marker value 100000 returned above a table's last bound
            // exceeds 10000, which switches the label to the out-of-range text.
            if (GemilderteEinkommensteuer > 10000)
            {
                ZusatzTabelleBeschriftung = "Anwendungsbereich der Zusatz-Tabelle ist überschritten.";
            }
            else
            {
                ZusatzTabelleBeschriftung = "Gemilderte Einkommensteuer:";
            }
        }

        /// <summary>
        /// Relief table: returns the reduced tax per share for the bracket holding erwerb; bounds
        /// are exclusive upper limits, 54 wide apart from the first bracket. Zero below the
        /// first bound, 100000 as an out-of-range marker above the last.
        /// </summary>
        private decimal ZTAB1993(decimal erwerb)
        {
            // Brackets are tested in ascending order and the first bound above erwerb wins, so the
            // bounds must stay sorted. Amounts rise by 30 or 33 per bracket and cannot be derived
            // from the bound. Example: 10600 is not below 10530 or 10584 but is below 10638, so
            // the result is 63.
            if (erwerb < 10530)
            {
                return 0m;
            }
            if (erwerb < 10584)
            {
                return 30;
            }
            if (erwerb < 10638)
            {
                return 63;
            }
            if (erwerb < 10692)
            {
                return 96;
            }
            if (erwerb < 10746)
            {
                return 126;
            }
            if (erwerb < 10800)
            {
                return 159;
            }
            if (erwerb < 10854)
            {
                return 192;
            }
            if (erwerb < 10908)
            {
                return 222;
            }
            if (erwerb < 10962)
            {
                return 255;
            }
            if (erwerb < 11016)
            {
                return 288;
            }
            if (erwerb < 11070)
            {
                return 318;
            }
            if (erwerb < 11124)
            {
                return 351;
            }
            if (erwerb < 11178)
            {
                return 384;
            }
            if (erwerb < 11232)
            {
                return 417;
            }
            if (erwerb < 11286)
            {
                return 447;
            }
            if (erwerb < 11340)
            {
                return 480;
            }
            if (erwerb < 11394)
            {
                return 513;
            }
            if (erwerb < 11448)
            {
                return 546;
            }
            if (erwerb < 11502)
            {
                return 579;
            }
            if (erwerb < 11556)
            {
                return 609;
            }
            if (erwerb < 11610)
            {
                return 642;
            }
            if (erwerb < 11664)
            {
                return 675;
            }
            if (erwerb < 11718)
            {
                return 708;
            }
            if (erwerb < 11772)
            {
                return 741;
            }
            if (erwerb < 11826)
            {
                return 774;
            }
            if (erwerb < 11880)
            {
                return 807;
            }
            if (erwerb < 11934)
            {
                return 837;
            }
            if (erwerb < 11988)
            {
                return 870;
            }
            if (erwerb < 12042)
            {
                return 903;
            }
            if (erwerb < 12096)
            {
                return 936;
            }
            if (erwerb < 12150)
            {
                return 969;
            }
            if (erwerb < 12204)
            {
                return 1002;
            }
            if (erwerb < 12258)
            {
                return 1035;
            }
            if (erwerb < 12312)
            {
                return 1068;
            }
            if (erwerb < 12366)
            {
                return 1101;
            }
            if (erwerb < 12420)
            {
                return 1134;
            }
            if (erwerb < 12474)
            {
                return 1167;
            }
            if (erwerb < 12528)
            {
                return 1200;
            }
            if (erwerb < 12582)
            {
                return 1233;
            }
            if (erwerb < 12636)
            {
                return 1266;
            }
            if (erwerb < 12690)
            {
                return 1299;
            }
            if (erwerb < 12744)
            {
                return 1332;
            }
            if (erwerb < 12798)
            {
                return 1365;
            }
            // Reached only at 12798 or more.
            return 100000.0m;
        }

        /// <summary>
        /// Same layout as ZTAB1993, starting higher: zero below 11070, brackets 54 wide up to an
        /// exclusive bound of 13608, and the 100000 marker beyond. Example: 11100 is below 11124
        /// and returns 33, which upZTAB reports as 66 with Splitting 2.
        /// </summary>
        private decimal ZTAB1994(decimal erwerb)
        {
            // Any erwerb below this bound, including zero or negative values, returns 0, so no
            // relief is reported.
            if (erwerb < 11070)
            {
                return 0;
            }
            if (erwerb < 11124)
            {
                return 33;
            }
            if (erwerb < 11178)
            {
                return 66;
            }
            if (erwerb < 11232)
            {
                return 99;
            }
            if (erwerb < 11286)
            {
                return 129;
            }
            if (erwerb < 11340)
            {
                return 162;
            }
            if (erwerb < 11394)
            {
                return 195;
            }
            if (erwerb < 11448)
            {
                return 228;
            }
            if (erwerb < 11502)
            {
                return 261;
            }
            if (erwerb < 11556)
            {
                return 291;
            }
            if (erwerb < 11610)
            {
                return 324;
            }
            if (erwerb < 11664)
            {
                return 357;
            }
            if (erwerb < 11718)
            {
                return 390;
            }
            if (erwerb < 11772)
            {
                return 423;
            }
            if (erwerb < 11826)
            {
                return 456;
            }
            if (erwerb < 11880)
            {
                return 489;
            }
            if (erwerb < 11934)
            {
                return 519;
            }
            if (erwerb < 11988)
            {
                return 552;
            }
            if (erwerb < 12042)
            {
                return 585;
            }
            if (erwerb < 12096)
            {
                return 618;
            }
            if (erwerb < 12150)
            {
                return 651;
            }
            if (erwerb < 12204)
            {
                return 684;
            }
            if (erwerb < 12258)
            {
                return 717;
            }
            if (erwerb < 12312)
            {
                return 750;
            }
            if (erwerb < 12366)
            {
                return 783;
            }
            if (erwerb < 12420)
            {
                return 816;
            }
            if (erwerb < 12474)
            {
                return 849;
            }
            if (erwerb < 12528)
            {
                return 882;
            }
            if (erwerb < 12582)
            {
                return 915;
            }
            if (erwerb < 12636)
            {
                return 948;
            }
            if (erwerb < 12690)
            {
                return 981;
            }
            if (erwerb < 12744)
            {
                return 1014;
            }
            if (erwerb < 12798)
            {
                return 1047;
            }
            if (erwerb < 12852)
            {
                return 1080;
            }
            if (erwerb < 12906)
            {
                return 1113;
            }
            if (erwerb < 12960)
            {
                return 1146;
            }
            if (erwerb < 13014)
            {
                return 1179;
            }
            if (erwerb < 13068)
            {
                return 1212;
            }
            if (erwerb < 13122)
            {
                return 1245;
            }
            if (erwerb < 13176)
            {
                return 1278;
            }
            if (erwerb < 13230)
            {
                return 1311;
            }
            if (erwerb < 13284)
            {
                return 1344;
            }
            if (erwerb < 13338)
            {
                return 1377;
            }
            if (erwerb < 13392)
            {
                return 1410;
            }
            // The step between amounts is 36 here instead of the usual 30 or 33, so the values
            // have to be kept as listed rather than computed from a fixed increment.
            if (erwerb < 13446)
            {
                return 1446;
            }
            if (erwerb < 13500)
            {
                return 1479;
            }
            if (erwerb < 13554)
            {
                return 1512;
            }
            if (erwerb < 13608)
            {
                return 1545;
            }
            // Reached at 13608 and above, where upZTAB switches to the out-of-range label.
            return 100000.0m;
        }

        /// <summary>
        /// The longest of the three tables: zero below 11556, brackets 54 wide up to an exclusive
        /// bound of 15174, with amounts rising by 25 to 30 per bracket. Example: 11600 is below
        /// 11610 and returns 27. Like the other tables, it must keep its bounds ascending because
        /// the first match wins.
        /// </summary>
        private decimal ZTAB1995(decimal erwerb)
        {
            if (erwerb < 11556)
            {
                return 0;
            }
            if (erwerb < 11610)
            {
                return 27;
            }
            if (erwerb < 11664)
            {
                return 55;
            }
            if (erwerb < 11718)
            {
                return 82;
            }
            if (erwerb < 11772)
            {
                return 110;
            }
            if (erwerb < 11826)
            {
                return 137;
            }
            if (erwerb < 11880)
            {
                return 165;
            }
            if (erwerb < 11934)
            {
                return 190;
            }
            if (erwerb < 11988)
            {
                return 217;
            }
            if (erwerb < 12042)
            {
                return 245;
            }
            if (erwerb < 12096)
            {
                return 272;
            }
            if (erwerb < 12150)
            {
                return 300;
            }
            if (erwerb < 12204)
            {
                return 327;
            }
            if (erwerb < 12258)
            {
                return 355;
            }
            if (erwerb < 12312)
            {
                return 382;
            }
            if (erwerb < 12366)
            {
                return 410;
            }
            if (erwerb < 12420)
            {
                return 437;
            }
            if (erwerb < 12474)
            {
                return 465;
            }
            if (erwerb < 12528)
            {
                return 492;
            }
            if (erwerb < 12582)
            {
                return 520;
            }
            if (erwerb < 12636)
            {
                return 547;
            }
            if (erwerb < 12690)
            {
                return 575;
            }
            if (erwerb < 12744)
            {
                return 602;
            }
            if (erwerb < 12798)
            {
                return 630;
            }
            if (erwerb < 12852)
            {
                return 657;
            }
            if (erwerb < 12906)
            {
                return 685;
            }
            if (erwerb < 12960)
            {
                return 712;
            }
            if (erwerb < 13014)
            {
                return 740;
            }
            if (erwerb < 13068)
            {
                return 767;
            }
            if (erwerb < 13122)
            {
                return 795;
            }
            if (erwerb < 13176)
            {
                return 822;
            }
            if (erwerb < 13230)
            {
                return 850;
            }
            if (erwerb < 13284)
            {
                return 877;
            }
            if (erwerb < 13338)
            {
                return 905;
            }
            if (erwerb < 13392)
            {
                return 932;
            }
            if (erwerb < 13446)
            {
                return 962;
            }
            if (erwerb < 13500)
            {
                return 990;
            }
            if (erwerb < 13554)
            {
                return 1017;
            }
            if (erwerb < 13608)
            {
                return 1045;
            }
            if (erwerb < 13662)
            {
                return 1072;
            }
            if (erwerb < 13716)
            {
                return 1100;
            }
            if (erwerb < 13770)
            {
                return 1127;
            }
            if (erwerb < 13824)
            {
                return 1157;
            }
            if (erwerb < 13878)
            {
                return 1185;
            }
            if (erwerb < 13932)
            {
                return 1212;
            }
            if (erwerb < 13986)
            {
                return 1240;
            }
            if (erwerb < 14040)
            {
                return 1267;
            }
            if (erwerb < 14094)
            {
                return 1297;
            }
            if (erwerb < 14148)
            {
                return 1325;
            }
            if (erwerb < 14202)
            {
                return 1352;
            }
            if (erwerb < 14256)
            {
                return 1380;
            }
            if (erwerb < 14310)
            {
                return 1410;
            }
            if (erwerb < 14364)
            {
                return 1437;
            }
            if (erwerb < 14418)
            {
                return 1465;
            }
            if (erwerb < 14472)
            {
                return 1495;
            }
            if (erwerb < 14526)
            {
                return 1522;
            }
            if (erwerb < 14580)
            {
                return 1550;
            }
            if (erwerb < 14634)
            {
                return 1580;
            }
            if (erwerb < 14688)
            {
                return 1607;
            }
            if (erwerb < 14742)
            {
                return 1635;
            }
            if (erwerb < 14796)
            {
                return 1665;
            }
            if (erwerb < 14850)
            {
                return 1692;
            }
            if (erwerb < 14904)
            {
                return 1720;
            }
            if (erwerb < 14958)
            {
                return 1750;
            }
            if (erwerb < 15012)
            {
                return 1777;
            }
            if (erwerb < 15066)
            {
                return 1805;
            }
            if (erwerb < 15120)
            {
                return 1835;
            }
            if (erwerb < 15174)
            {
                return 1862;
            }
            // Reached at 15174 and above. The marker value is returned instead of a relief amount,
            // and upZTAB turns it into the out-of-range label.
            return 100000.0m;
        }
    }
}
