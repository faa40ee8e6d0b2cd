/*
 * Computes a yearly wage tax, a solidarity surcharge and the values bk and bks from inputs copied
 * into fields of the PAP base class, then scales them to the pay period, through a fixed chain of
 * private steps that all read and write those shared fields. The regular wage is turned into a
 * yearly amount (MRE4JL), reduced by pension and age allowances (MRE4, MRE4ALTE, MRE4ABZ), and
 * taxed after table allowances and a provision deduction (MZTABFB, UPEVP, MVSP, then UPTAB24 or
 * MST56). MBERECH derives yearly and per-period tax, then reruns with child allowances to get the
 * surcharge base. MSONST runs the chain with and without other payments and taxes the difference,
 * forcing the period to one year while it runs. Steps overwrite shared fields such as zre4vp, x,
 * st and anteil1, so their order matters.
 */
using System;

namespace KompaktRechner.Core.LSt
{
    /// <summary>
    /// class PAP2025 implementiert den Programmablaufplan für die maschinelle Berechnung der Lohnsteuer 2025
    /// und die empfangenen Progammablaufplan-Parameter werden in die entsprechenden Variablen aufgenommen.
    /// </summary>
    public sealed class PAP2025 : PAP
    {
        /// <summary>
        /// Methode <c>LST</c> ueberschreibt die Methode <c>LST</c> in der Basisklasse PAP und ermoeglicht
        /// Parameterweitergabe im <c>PAPEingabe</c>-Objekt
        /// </summary>
        /// <param name="param">mindestens benötigte Parameter: AF,AJAHR,ALTER1,ENTSCH,F,JFREIB,JHINZU,JRE4,
        /// JRE4ENT,JVBEZ,KRV,LZZ,LZZFREIB,LZZHINZU,MBV,PKPV,PKV,PVA,PVS,PVZ,
        /// R,RE4,SONSTB,SONSTENT,STKL,VBEZ,VBEZM,VBEZS,VBS,VJAHR,VKAPA,VMT,ZKF,ZMVB</param>
        public override void LST(PAPEingabe param)
        {
            // PAPEingabe mit Werten fuellen
            this.af = param.AF;
            // Each input is copied into its backing field one to one; the parameterless LST then
            // reads only these fields, so any input left unset in param keeps the value the field
            // already held.
            this.ajahr = param.AJAHR;
            this.alter1 = param.ALTER1;
            this.entsch = param.ENTSCH;
            this.f = param.F;
            this.jfreib = param.JFREIB;
            this.jhinzu = param.JHINZU;
            this.jre4 = param.JRE4;
            this.jre4ent = param.JRE4ENT;
            this.jvbez = param.JVBEZ;
            this.krv = param.KRV;
            this.lzz = param.LZZ;
            this.lzzfreib = param.LZZFREIB;
            this.lzzhinzu = param.LZZHINZU;
            this.mbv = param.MBV;
            this.pkpv = param.PKPV;
            this.pkv = param.PKV;
            this.pva = param.PVA;
            this.pvs = param.PVS;
            this.pvz = param.PVZ;
            this.r = param.R;
            this.re4 = param.RE4;
            this.sonstb = param.SONSTB;
            this.sonstent = param.SONSTENT;
            this.sterbe = param.STERBE;
            this.stkl = param.STKL;
            this.vbez = param.VBEZ;
            this.vbezm = param.VBEZM;
            this.vbezs = param.VBEZS;
            this.vbs = param.VBS;
            this.vjahr = param.VJAHR;
            this.vkapa = param.VKAPA;
            this.vmt = param.VMT;
            this.zkf = param.ZKF;
            this.zmvb = param.ZMVB;
            this.kvz = param.KVZ;
            // The calculation itself runs in the overload below, on the values just copied.
            LST();
        }

        /// <summary>
        /// Methode <c>LST</c> ueberschreibt die Methode <c>LST</c> in der Basisklasse PAP und startet die
        /// Ablaufschritte im Programmablaufplan
        /// und schreibt die Berechnungsergebnisse in die PAP-Objektvariablen
        /// </summary>
        /// <remarks>Folgende Objektvariablen muessen gesetzt sein:
        /// AF,AJAHR,ALTER1,ENTSCH,F,JFREIB,JHINZU,JRE4,JRE4ENT,JVBEZ,
        /// KRV,LZZ,LZZFREIB,LZZHINZU,MBV,PKPV,PKV,PVA,PVS,PVZ,RE4,
        /// SONSTB,SONSTENT,STKL,VBEZ,VBEZM,VBEZS,VBS,VJAHR,VKAPA,
        /// VMT,ZKF,ZMVB</remarks>
        public override void LST()
        {
            // The steps must run in this order, because each one reads fields written by the step
            // before it, for example MRE4 reads the zvbezj that MRE4JL computes.
            this.InternClear();
            this.MPARA();
            this.MRE4JL();
            // Without other payments there is no extra pension share, so vbezbso is cleared before
            // MRE4 computes fvbso and fvbzso from it. MSONST later sets it to STERBE before
            // running MRE4 again.
            this.vbezbso = 0;
            this.MRE4();
            this.MRE4ABZ();
            this.MBERECH();
            this.MSONST();
            // MSONST overwrote lzz with 1 and may have replaced a zero zmvb with 12; both are
            // restored here so callers see the values they passed in.
            this.lzz = this.lzz_temp;
            this.zmvb = this.zmvb_temp;
        }

        /// <summary>
        /// Builds five lookup tables with 55 slots, indexed by j in MRE4 and by k in MRE4ALTE. Slot
        /// 0 is never filled with a value and never read, because j and k are always at least 1.
        /// </summary>
        protected override void ParameterVersorgungsfreibetrag()// gibt arrays vor mit grundWERTEten
        {
            this.tab1 = new decimal[55];
            this.tab2 = new decimal[55];
            this.tab3 = new decimal[55];
            this.tab4 = new decimal[55];
            this.tab5 = new decimal[55];

            // Row 1 holds the starting values. Every later row is derived from the row above it,
            // except rows 17 and 18, which are set directly.
            this.tab1[1] = 0.4m;
            this.tab2[1] = 3000;
            this.tab3[1] = 900;
            this.tab4[1] = 0.4m;
            this.tab5[1] = 1900;



            // Rows 2 to 16 step down by a fixed amount per row. Example: tab2[16] = 3000 - 15*120
            // = 1200 and tab5[16] = 1900 - 15*76 = 760.
            for (int i = 2; i <= 16; i++)//i von 2 bis 16 soll nun abgezogen werden 0.016,120,36
            {
                this.tab1[i] = this.tab1[i - 1] - 0.016m;
                this.tab2[i] = this.tab2[i - 1] - 120;
                this.tab3[i] = this.tab3[i - 1] - 36;

                // tab4 is derived from tab1[i - 1], not from tab4[i - 1]. The two tables hold the
                // same values, so the resulting numbers are the same.
                this.tab4[i] = this.tab1[i - 1] - 0.016m;
                this.tab5[i] = this.tab5[i - 1] - 76;
            }

            // Rows 17 and 18 are assigned outright instead of continuing the step of rows 2 to 16.
            this.tab1[17] = 0.152m;//für 2005 wurde der Wert vorgefertigt
            this.tab2[17] = 1140;
            this.tab3[17] = 342;

            this.tab4[17] = 0.152m;
            this.tab5[17] = 722;

            this.tab1[18] = 0.144m;//für 2006
            this.tab2[18] = 1080;
            this.tab3[18] = 324;

            this.tab4[18] = 0.144m;
            this.tab5[18] = 684;

            // From row 19 on, the values fall by smaller steps, and every table reaches exactly
            // zero at row 54. Example: tab1[54] = 0.144 - 36*0.004 = 0 and tab5[54] = 684 - 36*19
            // = 0.
            for (int i = 19; i < 55; i++)
            {
                this.tab1[i] = this.tab1[i - 1] - 0.004m;
                this.tab2[i] = this.tab2[i - 1] - 30;
                this.tab3[i] = this.tab3[i - 1] - 9;

                this.tab4[i] = this.tab1[i - 1] - 0.004m;
                this.tab5[i] = this.tab5[i - 1] - 19;
            }
        }//Initialsierung der VFB-Parameter zu Beginn

        /// <summary>
        /// Sets the rates and limits that the later steps read. It runs again on every LST call,
        /// which matters because MSOLZ multiplies solzfrei in place and needs a fresh starting
        /// value each time.
        /// </summary>
        private void MPARA()
        {
            // bbgrv and rvsatzan are only assigned when krv is below 2 (insured west or east); with
            // krv 2 or more UPEVP sets vsp1 to 0 and never reads them.
            if (this.krv < 2)
            {
                this.bbgrv = 96600;
                this.rvsatzan = 0.093m;
            }
            this.bbgkvpv = 66150L;
            // The employee health rate is half of kvz taken as a percent, plus 0.07. Example: kvz
            // 2.5 gives 2.5/2/100 + 0.07 = 0.0825.
            this.kvsatzan = this.kvz / 2 / 100 + 0.07m;
            this.kvsatzag = 0.0825m;

            // pvs == 1 splits the care rate unevenly between employee and employer; any other
            // value splits it evenly at 0.018 each.
            if (this.pvs == 1)
            {
                this.pvsatzan = 0.023m;
                this.pvsatzag = 0.013m;
            }
            else
            {
                this.pvsatzan = 0.018m;
                this.pvsatzag = 0.018m;
            }
            // pvz == 1 adds a flat 0.006 to the employee rate; otherwise each unit of pva takes
            // 0.0025 off it. Example: pva 2 gives 0.018 - 0.005 = 0.013.
            if (this.pvz == 1)
            {
                this.pvsatzan += 0.006m;
            }
            else
            {
                this.pvsatzan -= this.pva * 0.0025m;
            }

            this.w1stkl5 = 13432;
            this.w2stkl5 = 33380;
            this.w3stkl5 = 222260;
            this.gfb = 11784m;
            this.solzfrei = 18130;
        }

        /// <summary>
        /// Turns the per-period amounts into yearly amounts and divides by 100. LZZ 1 keeps the
        /// amount as it is, 2 multiplies by 12, 3 by 360/7 rounded down, and any other value
        /// multiplies by 360. Example: LZZ 2 with RE4 300000 gives zre4j = 300000*12/100 = 36000.
        /// </summary>
        private void MRE4JL()
        {
            if (this.LZZ == 1)
            {
                this.zre4j = this.RE4 / 100;
                this.zvbezj = this.VBEZ / 100;
                this.jlfreib = this.LZZFREIB / 100;
                this.jlhinzu = this.LZZHINZU / 100;
            }
            else
            {
                if (this.LZZ == 2)
                {
                    this.zre4j = this.RE4 * 12 / 100;
                    this.zvbezj = this.VBEZ * 12 / 100;
                    this.jlfreib = this.LZZFREIB * 12 / 100;
                    this.jlhinzu = this.LZZHINZU * 12 / 100;
                }
                else
                {
                    if (this.LZZ == 3)
                    {
                        // Weekly amounts are floored before the division by 100, so the fraction
                        // left over by 360/7 is cut off. Example: RE4 70000 gives floor(3600000) /
                        // 100 = 36000.
                        this.zre4j = Math.Floor(this.RE4 * 360 / 7) / 100;
                        this.zvbezj = Math.Floor(this.VBEZ * 360L / 7) / 100;
                        this.jlfreib = Math.Floor(this.LZZFREIB * 360 / 7) / 100;
                        this.jlhinzu = Math.Floor(this.LZZHINZU * 360 / 7) / 100;
                    }
                    else
                    {
                        this.zre4j = this.RE4 * 360 / 100;
                        this.zvbezj = this.VBEZ * 360L / 100;
                        this.jlfreib = this.LZZFREIB * 360 / 100;
                        this.jlhinzu = this.LZZHINZU * 360 / 100;
                    }
                }
            }
            // With AF equal to 0, f is forced to 1, so the later products st * f leave the tax as
            // it is.
            if (this.AF == 0)
            {
                this.f = 1;
            }
        }

        /// <summary>
        /// Computes the pension allowance fvb and its supplement fvbz, together with the variants
        /// fvbso and fvbzso that also include vbezbso, and then always runs MRE4ALTE.
        /// </summary>
        private void MRE4()//eigentliche Versorgungsfreibetraege
        {
            if (this.zvbezj == 0)
            {
                this.fvbz = 0;
                this.fvb = 0;
                this.fvbzso = 0;
                this.fvbso = 0;
            }//wenn kein Versorgungsbezug - alles Null
            else
            {
                // j picks the table row from VJAHR: years before 2006 use row 1, years from 2006
                // to 2057 use VJAHR - 2004 (rows 2 to 53), and later years use row 54, where every
                // value is zero.
                if (this.VJAHR < 2006)
                {
                    this.j = 1; // j = 1;
                }
                else
                    if (this.VJAHR < 2058)
                {
                    this.j = this.VJAHR - 2004; // j = VJJJJ - 2004;
                }
                else
                {
                    this.j = 54; //            ELSE j = 54;
                }
                // With LZZ 1 the caps are prorated by ZMVB months and rounded up. Example: j 6
                // (VJAHR 2010) and ZMVB 6 give hfvb = ceil(2400/12*6) = 1200.
                if (this.LZZ == 1)
                {
                    this.vbezb = this.VBEZM * this.ZMVB + this.VBEZS;// vbezb = VBEZM * ZMVB + VBEZS;
                    this.hfvb = Math.Ceiling(this.tab2[this.j] / 12 * this.ZMVB); //hfvb = INT(ROUNDUP(Tab2[j]/12*ZMVB;0));
                    this.fvbz = Math.Ceiling(this.tab3[this.j] / 12 * this.ZMVB);// fvbz = INT(ROUNDUP(Tab3[j]/12*ZMVB;0));
                }//Ermittlung für den verwendeten Jahresarbeitslohnzeitraum
                else
                {
                    // For every other period, vbezb is twelve times VBEZM plus VBEZS, and the
                    // full-year caps from tab2 and tab3 apply.
                    this.vbezb = this.VBEZM * 12 + this.VBEZS;
                    this.hfvb = this.tab2[this.j];
                    this.fvbz = this.tab3[this.j];
                }
                // fvb is the table percentage of vbezb, then capped first by hfvb and then by the
                // yearly pension zvbezj. Example: j 6 and vbezb 1200000 give
                // ceil(1200000*0.32/100) = 3840, which is capped to 2400.
                this.fvb = Math.Ceiling(this.vbezb * this.tab1[this.j] / 100); // fvb = INT(ROUNDUP(vbezb * Tab1[j]/100;0));
                if (this.fvb > this.hfvb)
                {
                    this.fvb = this.hfvb;  //  IF fvb > hfvb THEN fvb = hfvb;
                }
                if (this.fvb > this.zvbezj)
                {
                    this.fvb = this.zvbezj;    // IF fvb > zvbezj THEN fvb = zvbezj;
                }
                // The variant fvbso adds the percentage of vbezbso to fvb and is capped at the
                // full-year tab2 value, even when LZZ is 1.
                this.fvbso = Math.Ceiling(this.fvb + this.vbezbso * this.tab1[this.j] / 100); //fvbso = INT(ROUNDUP(fvb + vbezbso * Tab1[j]/100;0));
                if (this.fvbso > this.tab2[this.j])
                {
                    this.fvbso = this.tab2[this.j]; //  IF fvbso > Tab2[j] THEN fvbso = Tab2[j];
                }
                // hfvbzso is what is left of both pension amounts, divided by 100, after fvbso. It
                // limits fvbzso, so the supplement never exceeds the remaining pension.
                this.hfvbzso = (this.vbezb + this.vbezbso) / 100 - this.fvbso; // hfvbzso = (vbezb + vbezbso)/100 - fvbso;
                this.fvbzso = Math.Ceiling(this.fvbz + this.vbezbso / 100); // fvbzso = INT(ROUNDUP(fvbz + vbezbso/100;0));
                if (this.fvbzso > this.hfvbzso)
                {
                    this.fvbzso = Math.Ceiling(this.hfvbzso); // fvbzso = INT(ROUNDUP(hfvbzso;0));    
                }
                if (this.fvbzso > this.tab3[this.j])
                {
                    this.fvbzso = this.tab3[this.j]; // IF fvbzso > Tab3[j] THEN fvbzso = Tab3[j];
                }
                // In the same way, the supplement fvbz is limited to the pension left after fvb
                // and rounded up.
                this.hfvbz = this.vbezb / 100 - this.fvb; // hfvbz = vbezb/100 - fvb;
                if (this.fvbz > this.hfvbz)
                {
                    this.fvbz = Math.Ceiling(this.hfvbz); // fvbz = INT(ROUNDUP(hfvbz;0));
                }
            }
            this.MRE4ALTE();
        }

        /// <summary>
        /// alte stays 0 when ALTER1 is 0. Otherwise it is the tab4 percentage of the non-pension
        /// yearly wage, capped at tab5, with k chosen from AJAHR in the same way j is chosen from
        /// VJAHR.
        /// </summary>
        private void MRE4ALTE()//Altersentlastungsbetrag
        {
            if (this.ALTER1 == 0)
            {
                this.alte = 0;//alte = 0; wenn A17 gleich null
                return;
            }
            if (this.AJAHR < 2006) // wenn A18 kleiner 2006
            {
                this.k = 1;    // k = 1;
            }
            else
            {
                if (this.AJAHR < 2058) // wenn A18 kleiner 2058
                {
                    this.k = this.AJAHR - 2004; // k = AJJJJ - 2004;
                }
                else
                {
                    this.k = 54; // sonst k = 54;
                }
            }
            this.bmg = this.zre4j - this.zvbezj; // bmg = zre4j - zvbezj
            // Example: AJAHR 2010 gives k 6, where tab4[6] = 0.32 and tab5[6] = 1520. A bmg of
            // 20000 gives ceil(6400) = 6400, which is then capped to 1520.
            this.alte = Math.Ceiling(this.bmg * this.tab4[this.k]);// alte = INT(ROUNDUP(bmg * Tab4[k];0));
            this.hbalte = this.tab5[this.k];//hbalte = Tab5[k];
            if (this.alte > this.hbalte)
            {
                this.alte = this.hbalte;
            }
        }

        /// <summary>
        /// Subtracts the allowances as read through FVB and ALTE, and the yearly free amount, then
        /// adds the yearly addition. A negative result is clamped to 0, so zve can never start
        /// below minus the allowances.
        /// </summary>
        private void MRE4ABZ()
        {
            this.zre4 = this.zre4j - this.FVB - this.ALTE - this.jlfreib + this.jlhinzu;
            //zre4 = INT(zre4j) - fvb - alte - jlfreib + jlhinzu;
            if (this.zre4 < 0)
            {
                this.zre4 = 0;
            }//  IF zre4 < 0 THEN zre4 = 0;
            // zre4vp is reset to the full yearly wage on every call. This matters because UPEVP
            // and MVSP cap zre4vp in place, and later reruns of this method undo that capping.
            this.zre4vp = this.zre4j; //zre4vp = zre4j;
            this.zvbez = this.zvbezj - this.FVB;//zvbez = INT(zvbezj) - fvb;
            if (this.zvbez < 0)
            {
                this.zvbez = 0;
            } //IF zvbez < 0 THEN zvbez = 0;
        }

        /// <summary>
        /// Runs the yearly tax once without child allowances to get lstjahr and the per-period tax,
        /// then, if there are children, once more with kfb to get the surcharge base jbmg.
        /// </summary>
        private void MBERECH()//Jahreslohnsteuerberechnung
        {
            this.MZTABFB();
            // vfrb and wvfrb are only computed here and are not read again in this method.
            this.vfrb = (this.anp + this.fvb + this.fvbz) * 100;
            //INT(vfrb; (anp + fvb + fvbz) (UPTO Runden)
            this.MLSTJAHR();
            this.wvfrb = (this.zve - this.gfb) * 100; // INT(wvfrb; (zve - gfb)*100 (UPTO Runden));
            if (this.wvfrb < 0)
            {
                this.wvfrb = 0;
            }
            // The yearly tax is rounded down after it is multiplied by f.
            this.lstjahr = Math.Floor(this.st * this.f); // INT(lstjahr; st * f (DOWN Runden));
            this.UPLSTLZZ();// Lohnsteuer nach Lohnzahlungszeitraum
            // UPVKVLZZ must run while vsp2 and vsp3 still come from the run without kfb.
            this.UPVKVLZZ();//Vergleichsberechnung mit Vorsorgekosten
            if (this.zkf > 0)
            {
                // kfb is added to ztabfb directly, because MLSTJAHR does not call MZTABFB again.
                // MRE4ABZ is rerun first, so that zre4vp is no longer capped when UPEVP runs
                // again.
                this.ztabfb += this.kfb; // ztabfb= ztabfb + kfb
                this.MRE4ABZ();//re-calc des zu verst. Einkommens mit Beruecksichtigung des Kinderfreibetrages
                this.MLSTJAHR();
                this.jbmg = Math.Floor(this.st * this.f); //  jbmg = INT(st * f (DOWN Runden));
            }
            else
            {
                this.jbmg = this.lstjahr; //  jbmg = lstjahr;
            }
            this.MSOLZ();
        }

        /// <summary>
        /// Builds the table allowance ztabfb from the pension lump sum, the wage lump sum, the
        /// class-dependent sap and efa, and fvbz. It also sets kztab and kfb for the tax class.
        /// </summary>
        private void MZTABFB()//Tabellenfreibetrag
        {
            this.anp = 0;
            // The supplement is never larger than the taxable pension; a zvbez of 0 clears fvbz.
            if ((this.zvbez >= 0) & (this.zvbez < this.fvbz))
            {
                this.fvbz = this.zvbez;
            }
            if (this.stkl < 6)
            {
                if (this.zvbez > 0)
                {
                    // The pension lump sum is the pension left after FVBZ, but at most 102.
                    if ((this.zvbez - this.FVBZ) < 102)
                    {
                        this.anp = Math.Ceiling(this.zvbez - this.FVBZ);
                    }
                    else
                    {
                        this.anp = 102;
                    }
                }
            }
            else
            {
                this.fvbz = 0;
                this.fvbzso = 0;
            }
            // The wage lump sum covers the non-pension part up to 1230. Example: zre4 30000 with
            // no pension gives anp = 1230.
            if ((this.stkl < 6) & (this.zre4 > this.zvbez))
            {
                if ((this.zre4 - this.zvbez) < 1230)
                {
                    this.anp = Math.Ceiling(this.anp + this.zre4 - this.zvbez);
                }
                else
                {
                    this.anp += 1230;
                }
            }

            // kztab is 1 for every class except 3, which sets it to 2. UPMLST divides the income
            // by kztab, UPTAB24 multiplies the tax by it, and MSOLZ scales solzfrei by it.
            this.kztab = 1;

            switch (this.stkl)
            {
                case 1:
                    this.sap = 36;
                    // kfb is zkf times a per-child amount; class 4 uses half of the amount that
                    // classes 1 to 3 use, and classes 5 and 6 get none.
                    this.kfb = this.zkf * 9540;
                    break;
                case 2:
                    this.efa = 4260;
                    this.sap = 36;
                    this.kfb = this.zkf * 9540;
                    break;
                case 3:
                    this.kztab = 2;
                    this.sap = 36;
                    this.kfb = this.zkf * 9540;
                    break;
                case 4:
                    this.sap = 36;
                    this.kfb = this.zkf * 4770;
                    break;                
                case 5:
                    this.sap = 36;
                    this.kfb = 0;
                    break;
                case 6:
                    this.kfb = 0;
                    break;
            }

            this.ztabfb = this.efa + this.anp + this.sap + this.fvbz;
        }

        /// <summary>
        /// Gets the provision deduction, subtracts it and ztabfb from zre4, cuts zve to two decimal
        /// places, and taxes the result.
        /// </summary>
        private void MLSTJAHR() //für folgende Methoden
        {
            this.UPEVP(); // Vorsorgepauschale wird innerhalb dieser Methode berechnet
            this.zve = this.zre4 - this.ztabfb - this.vsp;
            this.zve = Math.Floor(this.zve * 100) / 100;
            this.UPMLST(); // Berechnung der Lohnsteuer nach Tarif
        }

        /// <summary>
        /// vkv is already scaled by 100, so UPANTEIL can turn it into a per-period value in the
        /// same way it does the tax.
        /// </summary>
        private void UPVKVLZZ()  //Vorsorgekosten nach Lohnzahlungszeitraum
        {
            this.UPVKV(); //hier soll VKV bestimmt werden
            this.jw = this.vkv;
            this.UPANTEIL();
            this.vkvlzz = this.anteil1;
        }

        /// <summary>
        /// vkv is only nonzero when PKV &gt; 0, and is then the larger of vsp2 and vsp3, multiplied
        /// by 100.
        /// </summary>
        private void UPVKV()
        {
            // Vergleichsberechnung
            if (this.PKV > 0)
            {
                if (this.vsp2 > this.vsp3)
                {
                    this.vkv = this.vsp2 * 100;
                }
                else
                {
                    this.vkv = this.vsp3 * 100;
                }
            }
            else
            {
                this.vkv = 0; // wenn PKV gleich 0
            }
        }

        /// <summary>
        /// The yearly tax is multiplied by 100 before UPANTEIL splits it onto the pay period.
        /// </summary>
        private void UPLSTLZZ() //Lohnsteuer nach Lohnzahlungszeitraum
        {
            this.jw = this.LSTJAHR * 100;
            this.UPANTEIL();
            this.lstlzz = this.anteil1;
        }

        /// <summary>
        /// zvefaktor keeps zve as it was before the clamp below. An income below 1 is set to 0,
        /// which makes x 0 and the tax 0.
        /// </summary>
        private void UPMLST() //Berechnung der Lohnsteuer nach Tarif
        {
            this.zvefaktor = this.zve;// In UPMLST 
            if (this.zve < 1)
            {
                this.zve = 0;
                this.x = 0;
            }
            else
            {
                // Splitting by kztab and multiplying back in UPTAB24 halves the income for class
                // 3. Example: zve 60000 gives x 30000, whose tax is then doubled.
                this.x = Math.Floor(this.zve / this.kztab); // x = INT(INT(zve) / kztab (x wird innerhalb den Methoden UPTAB24/MST56)
            }

            // Classes below 5 use the tariff directly; classes 5 and 6 use the limited tariff in
            // MST56.
            if (this.STKL < 5)
            {
                this.UPTAB24(); // Tarifabelle
            }
            else //startet- wenn STKL > 4
            {
                this.MST56(); // Tarifabelle Teiler-Methode
            } //endet- wenn STKL > 4
        }

        /// <summary>
        /// vsp1 is the rvsatzan share of zre4vp up to bbgrv, but only when KRV is 0 or 1; vsp2 is
        /// 12 percent of zre4vp, capped at 3000 for class 3 and at 1900 otherwise.
        /// </summary>
        private void UPEVP() //oberste method BMF Bereich Vorsorgepauschale
        {
            if (this.KRV > 1)
            {
                this.vsp1 = 0;
            }
            else
            {
                if (this.zre4vp > this.bbgrv)
                {
                    this.zre4vp = this.bbgrv;
                }
                this.vsp1 = Math.Floor(this.zre4vp * this.rvsatzan * 100) / 100;
            }
            this.vsp2 = Math.Floor(0.12m * this.zre4vp * 100) / 100;
            if (this.STKL == 3)
            {
                this.vhb = 3000;
            }
            else
            {
                this.vhb = 1900;
            }
            if (this.vsp2 > this.vhb)
            {
                this.vsp2 = this.vhb;
            }
            // vspn is rounded up. MVSP then sets vsp, and the larger of the two values is kept.
            this.vspn = Math.Ceiling(this.vsp1 + this.vsp2);
            this.MVSP();
            if (this.vspn > this.VSP)
            {
                this.vsp = this.vspn;
            }
        }

        /// <summary>
        /// The cap on zre4vp changes the field itself, so any later reader within the same pass
        /// sees the capped value.
        /// </summary>
        private void MVSP() //MVSP Component in UPEVP
        {
            if (this.zre4vp > this.bbgkvpv)
            {
                this.zre4vp = this.bbgkvpv;
            }
            // When PKV > 0, vsp3 comes from twelve times PKPV divided by 100; PKV 2 also subtracts
            // the employer rates applied to zre4vp. Class 6 gets 0. Without PKV, the employee
            // health and care rates are applied to zre4vp.
            if (this.PKV > 0)
            {
                if (this.STKL == 6)
                {
                    this.vsp3 = 0;
                }
                else
                {
                    this.vsp3 = Math.Floor(this.PKPV * 12) / 100;
                    if (this.PKV == 2)
                    {
                        this.vsp3 = Math.Floor((this.vsp3 - (this.zre4vp * (this.kvsatzag + this.pvsatzag))) * 100) / 100;
                    }
                }
            }
            else
            {
                this.vsp3 = Math.Floor(this.zre4vp * (this.kvsatzan + this.pvsatzan) * 100) / 100;
            }
            // vsp sums vsp3 and vsp1 and rounds the result up.
            this.vsp = Math.Ceiling(this.vsp3 + this.vsp1);
        }

        /// <summary>
        /// Tax for classes 5 and 6 is computed on zzx. Above w2stkl5, the UP56 tax at w2stkl5 gets
        /// 42 percent of the rest added, and above w3stkl5, 45 percent of the part beyond it.
        /// </summary>
        private void MST56() //Tarifabelle Teiler-Methode
        {
            this.zzx = this.x;
            if (this.zzx > this.w2stkl5)
            {
                this.zx = this.w2stkl5;
                this.UP56();
                if (this.zzx > this.w3stkl5)
                {
                    this.st = Math.Floor(this.st + ((this.w3stkl5 - this.w2stkl5) * 0.42m));
                    this.st = Math.Floor(this.st + ((this.zzx - this.w3stkl5) * 0.45m));
                }
                else
                {
                    this.st = this.st + ((this.zzx - this.w2stkl5) * 0.42m);
                    this.st = Math.Floor(this.st);
                }
            }
            else
            {
                // Up to w2stkl5, the UP56 tax on zzx is used. Above w1stkl5 it is compared with
                // the UP56 tax at w1stkl5 plus 42 percent of the excess, and the smaller of the
                // two is kept.
                this.zx = this.zzx;
                this.UP56();
                if (this.zzx > this.w1stkl5)
                {
                    this.vergl = this.st;
                    this.zx = this.w1stkl5;
                    this.UP56();
                    this.hoch = Math.Floor(this.st + ((this.zzx - this.w1stkl5) * 0.42m));
                    if (this.hoch < this.vergl)
                    {
                        this.st = this.hoch;
                    }
                    else
                    {
                        this.st = this.vergl;
                    }
                }
            }
        }

        /// <summary>
        /// Sets st to the larger of floor(14 percent of zx) and twice the tariff gap between
        /// 1.25*zx and 0.75*zx. UPTAB24 multiplies by kztab, which is 1 for classes 5 and 6.
        /// </summary>
        private void UP56() // wird nur in der Methode MST56 ausgelost
        {
            this.x = Math.Floor(this.zx * 1.25m * 100) / 100;
            this.UPTAB24();//Tarifabelle
            this.st1 = this.st;
            this.x = Math.Floor(this.zx * 0.75m * 100) / 100;
            this.UPTAB24(); //Tarifabelle
            this.st2 = this.st;
            this.diff = (this.st1 - this.st2) * 2;
            this.mist = Math.Floor(this.zx * 0.14m);

            if (this.mist > this.diff)
            {
                this.st = this.mist;
            }
            else
            {
                this.st = this.diff;
            }
        }

        /// <summary>
        /// solzfrei is multiplied in place, so this must run only once per LST call, after MPARA
        /// has reset it. MSOLZSTS later compares against the scaled value.
        /// </summary>
        private void MSOLZ() //Solzauswirkung
        {
            this.solzfrei *= this.kztab;
            if (this.jbmg > this.solzfrei)
            {
                // The yearly surcharge is the smaller of 5.5 percent of jbmg and 11.9 percent of
                // the part above solzfrei. Example: jbmg 20000 gives 1100 and 1870*0.119 = 222.53,
                // so 222.53; with LZZ 2 this becomes floor(22253/12) = 1854.
                this.solzj = this.jbmg * 0.055m;
                this.solzj = Math.Floor(this.solzj * 100) / 100;
                this.solzmin = (this.jbmg - this.solzfrei) * 0.119m;
                this.solzmin = Math.Floor(this.solzmin * 100) / 100;
                if (this.solzmin < this.solzj)
                {
                    this.solzj = this.solzmin;
                }
                this.jw = this.solzj * 100;
                this.UPANTEIL();
                this.solzlzz = this.anteil1;
            }
            else
            {
                this.solzlzz = 0;
            }
            // bk is the period share of jbmg, but only when R > 0.
            if (this.R > 0)
            {
                this.jw = this.jbmg * 100;
                this.UPANTEIL();
                this.bk = this.anteil1;
            }
            else
            {
                this.bk = 0;
            }
        }

        /// <summary>
        /// Splits a yearly value in jw onto the period and rounds it down. LZZ 1 keeps the value as
        /// it is. For any LZZ other than 1 to 4, anteil1 keeps the value it already had.
        /// </summary>
        private void UPANTEIL() //umrechnung der Steuern auf eine Monatsberechnung
        {
            if (this.LZZ == 1)
                this.anteil1 = this.jw;
            else
            {
                if (this.LZZ == 2)
                {
                    this.anteil1 = this.jw / 12;
                    this.anteil1 = Math.Floor(this.anteil1);
                }
                else
                {
                    if (this.LZZ == 3)
                    {
                        this.anteil1 = this.jw * 7 / 360L;
                        this.anteil1 = Math.Floor(this.anteil1);
                    }
                    else
                    {
                        if (this.LZZ == 4)
                        {
                            this.anteil1 = this.jw / 360;
                            this.anteil1 = Math.Floor(this.anteil1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Taxes the other payments as the difference between the yearly tax with them (lstso) and
        /// the tax without them (lstoso). Setting lzz to 1 and replacing a zero zmvb with 12 makes
        /// the reruns of MRE4 yearly; LST restores both values.
        /// </summary>
        private void MSONST() // Methode zur Berechnung des Lohnsteuer durch sonstige Bezuege
        {
            this.lzz_temp = this.LZZ;
            this.lzz = 1;
            this.zmvb_temp = this.zmvb;
            if (this.zmvb == 0)
            {
                this.zmvb = 12;
            }
            // With no SONSTB and no MBV, all results for other payments are set to zero and the
            // reruns are skipped.
            if ((this.SONSTB == 0) & (this.MBV == 0))
            {
                this.vkvsonst = 0;
                this.lstso = 0;
                this.sts = 0;
                this.solzs = 0;
                this.bks = 0;
            }
            else
            {
                /*INT(zre4j;100)/100
    INT(zvb; Jahresbruttobetrag der Versorgungsbezüge  )/100 */
                this.MOSONST();
                // The first UPVKV reflects the run without other payments. The second one, after
                // the rerun, is reduced by it, so vkvsonst holds only the increase.
                this.UPVKV();
                this.vkvsonst = this.vkv;
                this.zre4j = Math.Floor(this.JRE4 + this.SONSTB) / 100;
                this.zvbezj = Math.Floor(this.JVBEZ + this.VBS) / 100;
                // STERBE enters MRE4 through vbezbso, and through it the fvbso and fvbzso that
                // MRE4SONST applies.
                this.vbezbso = this.STERBE;
                this.MRE4SONST();
                this.MLSTJAHR();
                this.wvfrbm = (this.zve - this.gfb) * 100;
                if (this.wvfrbm < 0)
                {
                    this.wvfrbm = 0;
                }
                this.UPVKV();
                this.vkvsonst = this.vkv - this.VKVSONST;
                this.lstso = this.st * 100;
                // The difference is scaled by F and rounded down to a whole multiple of 100.
                this.sts = Math.Floor((this.lstso - this.lstoso) * this.F / 100) * 100;
                this.STSMIN();
            }
        }

        /// <summary>
        /// A negative sts is not charged as a tax on other payments. If MBV is nonzero, it is
        /// instead added to the period tax, the surcharge (at 5.5 percent) and bk, each clamped at
        /// 0. After that, sts and solzs are 0.
        /// </summary>
        private void STSMIN() //weiterer Methode MSONST
        {
            if (this.STS < 0)
            {
                if (this.MBV != 0)
                {
                    this.lstlzz += this.sts;
                    if (this.lstlzz < 0)
                    {
                        this.lstlzz = 0;
                    }
                    this.solzlzz = Math.Floor(this.solzlzz + this.sts * 0.055m);
                    if (this.solzlzz < 0)
                    {
                        this.solzlzz = 0;
                    }
                    this.bk += this.sts;
                    if (this.bk < 0)
                    {
                        this.bk = 0;
                    }
                }
                this.sts = 0;
                this.solzs = 0;
            }
            else
            {
                this.MSOLZSTS();//MSOLZS in papsource
            }
            // bks mirrors sts only when R > 0.
            if (this.R > 0)
            {
                this.bks = this.sts;
            }
            else
            {
                this.bks = 0;
            }
        }

        /// <summary>
        /// Recomputes the tariff on zve minus kfb when there are children, to decide whether the
        /// surcharge applies. solzfrei here has already been scaled by kztab in MSOLZ.
        /// </summary>
        private void MSOLZSTS() // Solzuschlag auf sonstige Bezuege; weiterer Methode STSMIN
        {
            if (this.zkf > 0)
            {
                this.solzszve = this.zve - this.kfb;
            }
            else
            {
                this.solzszve = this.zve;
            }
            if (this.solzszve < 1)
            {
                this.solzszve = 0;
                this.x = 0;
            }
            else
            {
                this.x = this.solzszve / this.kztab;
                this.x = Math.Floor(this.x);
            }
            if (this.STKL < 5)
            {
                this.UPTAB24();
            }
            else
            {
                this.MST56();
            }

            this.solzsbmg = this.st * this.f;
            this.solzsbmg = Math.Floor(this.solzsbmg);
            if (this.solzsbmg > this.solzfrei)
            {
                // When the threshold is crossed, the surcharge is 5.5 percent of sts, rounded down
                // with no other cap.
                this.solzs = this.sts * 0.055m;
                this.solzs = Math.Floor(this.solzs);
            }
            else
            {
                this.solzs = 0;
            }
        }

        private void MVMT() // Methode fuer variable Bezuege
        {
            if (this.VKAPA < 0)
            {
                this.vkapa = 0;
            }
            if (this.VMT + this.VKAPA > 0)
            {
                if (this.lstso == 0)
                {
                    this.MOSONST();
                    this.lst1 = this.lstoso;
                }
                else
                {
                    this.lst1 = this.lstso;
                }
                this.vbezbso = this.STERBE + this.VKAPA;
                this.zre4j = Math.Floor(this.JRE4 + this.SONSTB + this.VMT + this.VKAPA) / 100;
                this.zvbezj = Math.Floor(this.JVBEZ + this.VBS + this.VKAPA) / 100;
                this.kennvmt = 2;
                this.MRE4SONST();
                this.MLSTJAHR();
                this.lst3 = this.st * 100;
                this.MRE4ABZ();
                this.zre4vp = this.zre4vp - this.JRE4ENT / 100 - this.SONSTENT / 100;
                this.kennvmt = 1;
                this.MLSTJAHR();
                this.lst2 = this.st * 100;
                this.stv = this.lst2 - this.lst1;
                this.lst3 -= this.lst1;
                if (this.lst3 < this.STV)
                {
                    this.stv = this.lst3;
                }
                if (this.STV < 0)
                {
                    this.stv = 0;
                }
                else
                {
                    this.stv = this.STV * this.F;
                    this.stv = Math.Floor(this.STV / 100) * 100;
                }
                this.solzvbmg = this.stv / 100 + this.jbmg;
                if (this.solzvbmg > this.solzfrei)
                {
                    this.solzv = this.stv * 0.055m;
                    this.solzv = Math.Floor(this.solzv);
                }
                else
                {
                    this.solzv = 0;
                }
                if (this.R > 0)
                {
                    this.bkv = this.STV;
                }
                else
                {
                    this.bkv = 0;
                }
            }
            else
            {
                this.stv = 0;
                this.solzv = 0;
                this.bkv = 0;
            }
        }

        /// <summary>
        /// Recomputes the yearly tax without the other payments from the yearly inputs JRE4, JVBEZ,
        /// JFREIB and JHINZU. It stores lstoso, and vfrbs1 for MRE4SONST.
        /// </summary>
        private void MOSONST() //oberste Methode zur Berechnung des Lohnsteuer durch sonstige Bezuege (von Methode MSONST angelockt)
        {
            this.zre4j = this.jre4 / 100;//INT(jre4;100)/100;// lt PDF: "Auf ganze 100 Euro abrunden" siehe Passende Anmerkungen
            this.zvbezj = this.jvbez / 100;//INT(jvbez;100)/100;
            this.jlfreib = this.jfreib / 100;//jfreib/100;//Nach BMF
            this.jlhinzu = this.jhinzu / 100;//jhinzu/100;//Nach BMF
            this.MRE4();//Versorgungsfreibetrag wird innerhalb dieser Methode wird aufgerufen
            this.MRE4ABZ();//Versorgungsfreibetrag wird innerhalb dieser Methode wird aufgerufen
            // The reset zre4vp is reduced by jre4ent after MRE4ABZ, so the provision deduction
            // that follows uses the reduced base.
            this.zre4vp -= this.jre4ent / 100;//INT(jre4ent;100)/100;      // zre4vp = zre4vp - INT(jre4ent; 100)/100;
            this.MZTABFB();//Tabbellenfreibetrag
            this.vfrbs1 = (this.anp + this.fvb + this.fvbz) * 100;// vfrbs1 = INT(vfrbs1; (anp + fvb + fvbz)*100);
            this.MLSTJAHR();
            this.wvfrbo = (this.zve - this.gfb) * 100; //INT(wvfrbo;(zve - INT(gfb))*100);
            if (this.wvfrbo < 0)
            {
                this.wvfrbo = 0;
            }
            this.lstoso = this.st * 100; //INT((st/1)* 100;0);
        }

        /// <summary>
        /// Recalculates the allowances with the variants that include other payments: fvb becomes
        /// fvbso before MRE4ABZ, and fvbz becomes fvbzso before MZTABFB. zre4vp gains MBV and loses
        /// JRE4ENT and SONSTENT.
        /// </summary>
        private void MRE4SONST() // nimmt die Versorgungsfreibetraege wieder zurueck - in derselben Reihenfolge mit denen in MRE4ABZ
        {
            this.MRE4();//Versorgungsfreibetrag wird innerhalb dieser Methode wird aufgerufen
            this.fvb = this.fvbso;
            this.MRE4ABZ(); //Abzug von Versorgungsfreibetraege ist innerhalb dieser Methode gegeben
            this.zre4vp = this.zre4vp + this.mbv / 100 - this.JRE4ENT / 100 - this.SONSTENT / 100;

            this.fvbz = this.fvbzso;
            this.MZTABFB();
            // vfrbs2 is the increase in allowances over vfrbs1, which MOSONST set earlier in the
            // same MSONST run.
            this.vfrbs2 = (this.anp + this.fvb + this.fvbz) * 100 - this.vfrbs1; // vfrbs2 = INT(vfrbs2; (anp + fvb + fvbz)*100) - vfrbs1;
        }

        /// <summary>
        /// Applies the yearly tariff by zone to x and then multiplies by kztab. Any x below gfb + 1
        /// gives 0, including fractional values between gfb and gfb + 1 coming from UP56.
        /// </summary>
        private void UPTAB24() // Tarifabelle
        {
            // Einkommensteuer-Tarif (nominale Werte)
            // Paragraf 32a Absatz 1 EStG
            if (this.x < (this.gfb + 1))//Gt1, nicht stpfl
            {
                this.st = 0;
            }
            else
                if (this.x < 17006)//Gt2, linearprogressiv
            {
                // In the first taxed zone, y is cut to six decimals. Example: x 12784 gives y =
                // 0.1 and st = floor((0.1*954.8 + 1400) * 0.1) = 149.
                this.y = (this.x - this.gfb) / 10000;
                this.y = Math.Floor(this.y * 1000000) / 1000000;
                this.rw = this.y * 954.8m;
                this.rw += 1400;
                this.st = Math.Floor(this.rw * this.y);
            }
            else
                if (this.x < 66761)//Gt3, degressiv 
            {
                this.y = (this.x - 17005) / 10000;
                this.y = Math.Floor(this.y * 1000000) / 1000000;
                this.rw = this.y * 181.19m;
                this.rw += 2397;
                this.rw *= this.y;
                this.st = Math.Floor(this.rw + 991.21m);
            }
            else
                if (this.x < 277826)//Gt4, Proportionalzone
            {
                // The two upper zones are linear: 42 or 45 percent of x, minus a constant, rounded
                // down.
                this.st = Math.Floor((this.x * 0.42m) - 10636.31m);
            }
            else
            {
                this.st = Math.Floor((this.x * 0.45m) - 18971.06m);
            }

            // For class 3 (kztab 2), this doubles the tax on the halved income.
            this.st *= this.kztab;
        }
    }
}
