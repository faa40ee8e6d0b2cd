/*
 * Computes an income-tax style result from one set of inputs. Input amounts are divided by 100 on
 * entry, and the per-period results are multiplied back by 100. The steps pass no arguments and
 * return nothing: they read and write inherited fields, so each step relies on fields that earlier
 * steps have set. LST runs them in a fixed order: parameters, annualised pay, allowances, the
 * regular annual and per-period figures, then other payments (MSONST) and the multi-year amounts
 * (MVMT). MSONST and MVMT reuse the same allowance and tariff steps on overwritten annual values.
 * The piecewise tariff UPTAB18 sits at the bottom of every path, and MST56 wraps it for STKL 5 and
 * above.
 */
using System;


namespace KompaktRechner.Core.LSt
{
    /// <summary>
    /// Fills the table and rate hooks of PAP and drives the calculation through LST.
    /// </summary>
    public class PAP2018 : PAP
    {
        /// <summary>
        /// Copies every input into the inherited field of the same lowercase name, then runs the
        /// calculation. The order of the copies does not matter, because nothing is read until
        /// LST() starts.
        /// </summary>
        public override void LST(PAPEingabe param)
        {
            this.af = param.AF;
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
            this.pkpv = param.PKPV;
            this.pkv = param.PKV;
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
            this.LST();

        }
        /// <summary>
        /// The order matters. MPARA sets the rates and limits that later steps read. MRE4JL sets
        /// the annual values that MRE4 and MRE4ABZ consume. vbezbso and kennvmt are zeroed because
        /// MRE4 and MRE4ABZ read them, and MSONST and MVMT set them later.
        /// </summary>
        public override void LST()
        {
            this.InternClear();
            this.MPARA();
            this.MRE4JL();
            this.vbezbso = 0m;
            this.kennvmt = 0;
            this.MRE4();
            this.MRE4ABZ();
            this.MBERECH();
            this.MSONST();
            this.MVMT();
            // MSONST saved the caller's lzz and zmvb before forcing annual mode; restoring them
            // here leaves both fields as they were given.
            this.lzz = this.lzz_temp;
            this.zmvb = this.zmvb_temp;
        }

        /// <summary>
        /// Builds five tables with 37 slots, used at indexes 1 to 36; index 0 stays 0. MRE4 reads
        /// slot j, derived from VJAHR, and MRE4ALTE reads slot k, derived from AJAHR.
        /// </summary>
        protected override void ParameterVersorgungsfreibetrag()
        {
            this.tab1 = new decimal[37];
            this.tab2 = new decimal[37];
            this.tab3 = new decimal[37];
            this.tab4 = new decimal[37];
            this.tab5 = new decimal[37];

            this.tab1[1] = 0.4m;
            //Tabelle 1
            this.tab2[1] = 3000m;
            //Tabelle 2
            this.tab3[1] = 900m;
            //Tabelle 3
            this.tab4[1] = 0.4m;
            //Tabelle 4
            this.tab5[1] = 1900m;
            // Steps 2 to 16 take the larger decrements. For example, tab2 falls from 3000 to 3000
            // - 15×120 = 1200, and tab5 falls from 1900 to 1900 - 15×76 = 760.
            for (int _j = 2; _j <= 16; _j++)
            {
                this.tab1[_j] = this.tab1[_j - 1] - 0.016m;//Tabelle 1
                this.tab2[_j] = this.tab2[_j - 1] - 120m;//Tabelle 2
                this.tab3[_j] = this.tab3[_j - 1] - 36m;//Tabelle 3
                // Built from tab1's previous entry with the same step, so each tab4[j] ends up
                // equal to tab1[j].
                this.tab4[_j] = this.tab1[_j - 1] - 0.016m;//Tabelle 4
                this.tab5[_j] = this.tab5[_j - 1] - 76m;//Tabelle 5
            }
            // Steps 17 to 36 halve the decrements, so every table reaches 0 at index 36. For
            // example, tab2 falls from 1200 by 60 a step, and tab1 falls from 0.16 by 0.008 a
            // step.
            for (int _j = 17; _j <= 36; _j++)
            {
                this.tab1[_j] = this.tab1[_j - 1] - 0.008m;//Tabelle 1
                this.tab2[_j] = this.tab2[_j - 1] - 60m;//Tabelle 2
                this.tab3[_j] = this.tab3[_j - 1] - 18m;//Tabelle 3
                this.tab4[_j] = this.tab1[_j - 1] - 0.008m;//Tabelle 4
                this.tab5[_j] = this.tab5[_j - 1] - 38m;//Tabelle 5
                // Assigned on every pass; 0.096 is the value the chain reaches anyway (0.16 -
                // 8×0.008), and entries 25 onward keep descending from it.
                this.tab1[24] = 0.096m;//Tabelle 1
                this.tab4[24] = 0.096m;//Tabelle 4
            }
        }


        /// <summary>
        /// For krv 2 and above, bbgrv, rvsatzan and tbsvorv are left untouched; UPEVP then sets
        /// vsp1 to 0 and never reads them.
        /// </summary>
        private void MPARA()
        {
            if (this.krv < 2)
            {
                if (this.krv == 0)
                {
                    this.bbgrv = 78000m;
                }
                else
                {
                    this.bbgrv = 69600m;
                }
                this.rvsatzan = 0.093m;
                this.tbsvorv = 0.72m;
            }
            this.bbgkvpv = 53100m;
            // kvz is a percentage added to the base share; for example, kvz 1.0 gives 0.01 + 0.07
            // = 0.08.
            this.kvsatzan = this.kvz / 100m + 0.07m;
            this.kvsatzag = 0.07m;
            if (this.pvs == 1)
            {
                this.pvsatzan = 0.01775m;
                this.pvsatzag = 0.00775m;
            }
            else
            {
                this.pvsatzan = 0.01275m;
                this.pvsatzag = 0.01275m;
            }
            if (this.pvz == 1)
            {
                // The surcharge goes on the employee share only; for example, 0.01275 + 0.0025 =
                // 0.01525.
                this.pvsatzan += 0.0025m;
            }
            this.w1stkl5 = 10440m;
            this.w2stkl5 = 27475m;
            this.w3stkl5 = 208426m;
            // MSOLZ scales solzfrei by kztab in place; MPARA runs at the start of each LST, so the
            // doubling never compounds across runs.
            this.gfb = 9000m;
            this.solzfrei = 972m;
        }


        /// <summary>
        /// Turns one period's amounts into annual values in whole units. LZZ 1 takes them as given.
        /// LZZ 2 multiplies by 12. LZZ 3 multiplies by 360/7, flooring before the /100. Any other
        /// LZZ multiplies by 360. For example, LZZ 3 with RE4 70000 gives 70000×360/7 = 3600000,
        /// which becomes 36000.
        /// </summary>
        private void MRE4JL()
        {
            switch (this.LZZ)
            {
                case 1:
                    this.zre4j = this.RE4 / 100m;
                    this.zvbezj = this.VBEZ / 100m;
                    this.jlfreib = this.LZZFREIB / 100m;
                    this.jlhinzu = this.LZZHINZU / 100m;
                    break;
                case 2:
                    this.zre4j = this.RE4 * 12m / 100m;
                    this.zvbezj = this.VBEZ * 12m / 100m;
                    this.jlfreib = this.LZZFREIB * 12m / 100m;
                    this.jlhinzu = this.LZZHINZU * 12m / 100m;
                    break;
                case 3:
                    this.zre4j = Math.Floor(this.RE4 * 360m / 7m) / 100m;
                    this.zvbezj = Math.Floor(this.VBEZ * 360m / 7m) / 100m;
                    this.jlfreib = Math.Floor(this.LZZFREIB * 360m / 7m) / 100m;
                    this.jlhinzu = Math.Floor(this.LZZHINZU * 360m / 7m) / 100m;
                    break;
                default:
                    this.zre4j = this.RE4 * 360m / 100m;
                    this.zvbezj = this.VBEZ * 360m / 100m;
                    this.jlfreib = this.LZZFREIB * 360m / 100m;
                    this.jlhinzu = this.LZZHINZU * 360m / 100m;
                    break;
            }
            if (this.AF == 0)
            {
                // With AF 0 the factor becomes 1, so the later multiplications by f in MBERECH,
                // MSONST and MVMT leave tax unchanged.
                this.f = 1m;
            }
        }

        private void MRE4()
        {
            // With no annual VBEZ part, every related allowance is zero and only MRE4ALTE's step
            // runs.
            if (this.zvbezj == 0m)
            {
                this.fvbz = 0m;
                this.fvb = 0m;
                this.fvbzso = 0m;
                this.fvbso = 0m;
            }
            else
            {
                // Maps the year to a table index: before 2006 gives 1, 2006 to 2039 give VJAHR -
                // 2004 (2006 gives 2), and later years give 36.
                if (this.VJAHR < 2006)
                {
                    this.j = 1;
                }
                else if (this.VJAHR < 2040)
                {
                    this.j = this.VJAHR - 2004;
                }
                else
                {
                    this.j = 36;
                }
                // For LZZ 1 the caps are prorated by ZMVB months; for example, tab2 3000 with ZMVB
                // 6 gives hfvb 1500. For other LZZ values the full table values apply.
                if (this.LZZ == 1)
                {
                    this.vbezb = this.VBEZM * this.ZMVB + this.VBEZS;
                    this.hfvb = this.tab2[this.j] / 12m * this.ZMVB;
                    this.fvbz = Math.Ceiling(this.tab3[this.j] / 12m * this.ZMVB);
                }
                else
                {
                    this.vbezb = this.VBEZM * 12m + this.VBEZS;
                    this.hfvb = this.tab2[this.j];
                    this.fvbz = this.tab3[this.j];
                }
                // vbezb is still in the ×100 unit, hence the /100. For example, VBEZM 100000 gives
                // vbezb 1200000; at rate 0.4 that is 4800, which is then capped by hfvb and by
                // zvbezj.
                this.fvb = Math.Ceiling(this.vbezb * this.tab1[this.j] / 100m);
                if (this.fvb > this.hfvb)
                {
                    this.fvb = this.hfvb;
                }
                if (this.fvb > this.zvbezj)
                {
                    this.fvb = this.zvbezj;
                }
                // The *so variants add the vbezbso share and are capped at the full-year table
                // values, not the prorated ones.
                this.fvbso = Math.Ceiling(this.fvb + this.vbezbso * this.tab1[this.j] / 100m);
                if (this.fvbso > this.tab2[this.j])
                {
                    this.fvbso = this.tab2[this.j];
                }
                // The fvbzso cap uses whatever remains of the combined amount after fvbso, rounded
                // up.
                this.hfvbzso = (this.vbezb + this.vbezbso) / 100m - this.fvbso;
                this.fvbzso = Math.Ceiling(this.fvbz + this.vbezbso / 100m);
                if (this.fvbzso > this.hfvbzso)
                {
                    this.fvbzso = Math.Ceiling(this.hfvbzso);
                }
                if (this.fvbzso > this.tab3[this.j])
                {
                    this.fvbzso = this.tab3[this.j];
                }
                // fvbz may not exceed what is left of vbezb after fvb.
                this.hfvbz = this.vbezb / 100m - this.fvb;
                if (this.fvbz > this.hfvbz)
                {
                    this.fvbz = Math.Ceiling(this.hfvbz);
                }
            }
            this.MRE4ALTE();
        }

        private void MRE4ALTE()
        {
            // With ALTER1 0 the amount is 0 and no index is needed.
            if (this.ALTER1 == 0)
            {
                this.alte = 0m;
                return;
            }
            if (this.AJAHR < 2006)
            {
                this.k = 1;
            }
            else if (this.AJAHR < 2040)
            {
                this.k = this.AJAHR - 2004;
            }
            else
            {
                this.k = 36;
            }
            // Applies only to pay outside the VBEZ part. For example, bmg 40000 at k 1 gives
            // 0.4×40000 = 16000, which is capped to tab5[1] 1900.
            this.bmg = this.zre4j - this.zvbezj;
            this.alte = Math.Ceiling(this.bmg * this.tab4[this.k]);
            this.hbalte = this.tab5[this.k];
            if (this.alte > this.hbalte)
            {
                this.alte = this.hbalte;
            }
        }



        private void MRE4ABZ()
        {
            // Subtracts FVB and ALTE from the annual pay, adds jlhinzu and removes jlfreib, with a
            // floor at 0.
            this.zre4 = this.zre4j - this.FVB - this.ALTE + this.jlhinzu - this.jlfreib;
            if (this.zre4 < 0m)
            {
                this.zre4 = 0m;
            }
            // zre4vp restarts from zre4j on every call, so callers must apply their JRE4ENT and
            // SONSTENT deductions after calling this, as MOSONST, MRE4SONST and MVMT do.
            this.zre4vp = this.zre4j;
                if (this.kennvmt == 2)
                {
                    this.zre4vp = this.zre4vp - this.ENTSCH / 100m;
                }
                this.zvbez = this.zvbezj - this.FVB;
                if (this.zvbez < 0m)
                {
                    this.zvbez = 0m;
                }
        }



        /// <summary>
        /// The annual figure lstjahr and its period share are taken before kfb is added. kfb only
        /// changes jbmg, which feeds MSOLZ.
        /// </summary>
        private void MBERECH()
        {
            this.MZTABFB();
            this.vfrb = (this.anp + this.fvb + this.fvbz) * 100m;
            this.MLSTJAHR();
            this.wvfrb = (this.zve - this.gfb) * 100m;
            if (this.wvfrb < 0m)
            {
                this.wvfrb = 0m;
            }
            this.lstjahr = Math.Floor(this.st * this.f);
            this.UPLSTLZZ();
            this.UPVKVLZZ();
            if (this.zkf > 0m)
            {
                // MRE4ABZ does not touch ztabfb, so the added kfb survives the rerun; the rerun
                // does reset zre4vp before MLSTJAHR rebuilds vsp.
                this.ztabfb = this.ztabfb + this.kfb;
                this.MRE4ABZ();
                this.MLSTJAHR();
                this.jbmg = Math.Floor(this.st * this.f);
            }
            else
            {
                this.jbmg = this.lstjahr;
            }
            this.MSOLZ();
        }


        /// <summary>
        /// Builds ztabfb from efa, anp, sap and fvbz. fvbz is first capped at zvbez. anp gets at
        /// most 102 from the VBEZ part plus at most 1000 from the rest, each rounded up. For
        /// example, zre4 30000 with zvbez 0 gives anp 1000.
        /// </summary>
        private void MZTABFB()
        {
            this.anp = 0m;
            if (this.zvbez >= 0m && this.zvbez < this.fvbz)
            {
                this.fvbz = this.zvbez;
            }
            if (this.stkl < 6)
            {
                if (this.zvbez > 0m)
                {
                    if (this.zvbez - this.FVBZ < 102m)
                    {
                        this.anp = Math.Ceiling(this.zvbez - this.FVBZ);
                    }
                    else
                    {
                        this.anp = 102m;
                    }
                }
            }
            else
            {
                // From STKL 6 up, neither fvbz nor fvbzso is kept.
                this.fvbz = 0m;
                this.fvbzso = 0m;
            }
            if (this.stkl < 6 && this.zre4 > this.zvbez)
            {
                if (this.zre4 - this.zvbez < 1000m)
                {
                    this.anp = Math.Ceiling(this.anp + this.zre4 - this.zvbez);
                }
                else
                {
                    this.anp += 1000m;
                }
            }
            // kztab is 2 only for STKL 3. UPMLST halves the income by it and UPTAB18 multiplies
            // the result back, and MSOLZ doubles solzfrei by it.
            this.kztab = 1;
            switch (this.stkl)
            {
                case 1:
                    this.sap = 36m;
                    this.kfb = this.zkf * 7428m;
                    break;
                case 2:
                    // efa is assigned only for class 2, and sap is assigned for classes 1 to 5; in
                    // other cases both keep their earlier values in the sum below.
                    this.efa = 1908m;
                    this.sap = 36m;
                    this.kfb = this.zkf * 7428m;
                    break;
                case 3:
                    this.kztab = 2;
                    this.sap = 36m;
                    this.kfb = this.zkf * 7428m;
                    break;
                case 4:
                    this.sap = 36m;
                    // Class 4 uses half the per-child amount; for example, zkf 1.5 gives 1.5×3714
                    // = 5571. For STKL outside 1 to 6 kfb is not assigned.
                    this.kfb = this.zkf * 3714m;
                    break;
                case 5:
                    this.sap = 36m;
                    this.kfb = 0m;
                    break;
                case 6:
                    this.kfb = 0m;
                    break;
            }
            this.ztabfb = this.efa + this.anp + this.sap + this.fvbz;
        }


        /// <summary>
        /// zve is truncated to hundredths. With kennvmt 1 the extra amounts are taxed by a fifth
        /// rule: tax on a fifth of them is multiplied by 5.
        /// </summary>
        private void MLSTJAHR()
        {
            this.UPEVP();
            if (this.kennvmt != 1)
            {
                this.zve = this.zre4 - this.ztabfb - this.vsp;
                this.zve = Math.Floor(this.zve * 100m) / 100m;
                this.UPMLST();
            }
            else
            {
                // The extra amounts are removed first. If the rest is negative, the whole income
                // is divided by 5 and the tax is multiplied by 5.
                this.zve = this.zre4 - this.ztabfb - this.vsp - this.vmt / 100m - this.VKAPA / 100m;
                this.zve = Math.Floor(this.zve * 100m) / 100m;
                if (this.zve < 0m)
                {
                    this.zve = (this.zve + this.vmt / 100m + this.VKAPA / 100m) / 5m;
                    this.zve = Math.Floor(this.zve * 100m) / 100m;
                    this.UPMLST();
                    this.st *= 5m;
                }
                else
                {
                    this.UPMLST();
                    this.stovmt = this.st;
                    // (VMT + VKAPA)/500 is a fifth of those amounts after the /100. For example,
                    // stovmt 5000 and 5400 with the fifth added give 5000 + 5×400 = 7000.
                    this.zve = this.zve + (this.VMT + this.VKAPA) / 500m;
                    this.zve = Math.Floor(this.zve * 100m) / 100m;
                    this.UPMLST();
                    this.st = (this.st - this.stovmt) * 5m + this.stovmt;
                }
            }
        }

        private void UPVKVLZZ()
        {
            this.UPVKV();
            // The annual amount goes through UPANTEIL, which returns the period share in anteil1.
            this.jw = this.vkv;
            this.UPANTEIL();
            this.vkvlzz = this.anteil1;
        }

        private void UPVKV()
        {
            // When PKV is above 0, the result is the larger of vsp2 and vsp3, scaled by 100;
            // otherwise it is 0.
            if (PKV > 0)
            {
                if (vsp2 > vsp3)
                {
                    this.vkv = this.vsp2 * 100m;
                }
                else
                {
                    this.vkv = this.vsp3 * 100m;
                }
            }
            else
            {
                this.vkv = 0m;
            }
        }

        private void UPLSTLZZ()
        {
            this.jw = this.LSTJAHR * 100m;
            this.UPANTEIL();
            this.lstlzz = this.anteil1;
        }


        private void UPMLST()
        {
            // For zve below 1 both zve and x become 0. Otherwise x is the whole part of zve
            // divided by kztab; for example, zve 60000 with kztab 2 gives x 30000, and UPTAB18
            // doubles that tax.
            this.zvefaktor = this.zve;
            if (this.zve < 1m)
            {
                this.zve = 0m;
                this.x = 0m;
            }
            else
            {
                this.x = Math.Floor(this.zve / this.kztab);
            }
            if (this.STKL < 5)
            {
                UPTAB18();
            }
            else
            {
                this.MST56();
            }
        }
        /// <summary>
        /// Produces vsp as the larger of vspn (vsp1 + vsp2) and the figure from MVSP (vsp3 + vsp1).
        /// zre4vp is capped in place here and again in MVSP, so later reads see the capped value.
        /// </summary>
        private void UPEVP()
        {
            if (this.KRV > 1)
            {
                this.vsp1 = 0m;
            }
            else
            {
                if (this.zre4vp > this.bbgrv)
                {
                    this.zre4vp = this.bbgrv;
                }
                // Both steps truncate to hundredths; for example, zre4vp 50000 gives 36000, then
                // 3348.
                this.vsp1 = Math.Floor(tbsvorv * this.zre4vp * 100m) / 100m;
                this.vsp1 = Math.Floor(this.rvsatzan * this.vsp1 * 100m) / 100m;
            }
            this.vsp2 = Math.Floor(0.12m * this.zre4vp * 100m) / 100m;
            if (this.STKL == 3)
            {
                this.vhb = 3000m;
            }
            else
            {
                this.vhb = 1900m;
            }
            // For example, zre4vp 50000 gives 12% = 6000, which is capped to 1900, or to 3000 for
            // STKL 3.
            if (this.vsp2 > this.vhb)
            {
                this.vsp2 = this.vhb;
            }
            this.vspn = Math.Ceiling(this.vsp1 + this.vsp2);
            this.MVSP();
            if (this.vspn > this.VSP)
            {
                this.vsp = this.vspn;
            }
        }
        private void MVSP()
        {
            if (this.zre4vp > this.bbgkvpv)
            {
                this.zre4vp = this.bbgkvpv;
            }
            if (this.PKV > 0)
            {
                if (this.STKL == 6)
                {
                    this.vsp3 = 0m;
                }
                else
                {
                    // PKPV is taken as a monthly amount ×100; PKV 2 subtracts the employer shares
                    // at the capped zre4vp. For example, 53100 at kvsatzag + pvsatzag = 0.08275
                    // gives 4394.02.
                    this.vsp3 = Math.Floor(this.PKPV * 12m) / 100m;
                    if (this.PKV == 2)
                    {
                        this.vsp3 = Math.Floor((this.vsp3 - this.zre4vp * (this.kvsatzag + this.pvsatzag)) * 100m) / 100m;
                    }
                }
            }
            else
            {
                // For example, zre4vp 53100 with kvz 1.0, pvs 0 and pvz 0 gives rate 0.09275, so
                // 4925.02 after truncation.
                this.vsp3 = Math.Floor(this.zre4vp * (this.kvsatzan + this.pvsatzan) * 100m) / 100m;
            }
            this.vsp = Math.Ceiling(this.vsp3 + this.vsp1);
        }



        /// <summary>
        /// x is saved in zzx because every UP56 call overwrites x. Above w2stkl5, the tax at
        /// w2stkl5 is extended at 42% up to w3stkl5 and at 45% beyond it.
        /// </summary>
        private void MST56()
        {
            this.zzx = this.x;
            if (this.zzx > this.w2stkl5)
            {
                this.zx = this.w2stkl5;
                this.UP56();
                if (this.zzx > this.w3stkl5)
                {
                    this.st = Math.Floor(this.st + (w3stkl5 - w2stkl5) * 0.42m);
                    this.st = Math.Floor(this.st + (zzx - w3stkl5) * 0.45m);
                }
                else
                {
                    this.st += (zzx - w2stkl5) * 0.42m;
                    this.st = Math.Floor(this.st);
                }
            }
            else
            {
                this.zx = this.zzx;
                this.UP56();
                // Between w1stkl5 and w2stkl5, the result is the smaller of the direct value and
                // the value at w1stkl5 plus 42% of the excess.
                if (this.zzx > this.w1stkl5)
                {
                    this.vergl = this.st;
                    this.zx = this.w1stkl5;
                    this.UP56();
                    this.hoch = Math.Floor(this.st + (this.zzx - this.w1stkl5) * 0.42m);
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
        /// Takes twice the tax gap between 125% and 75% of zx, but never less than 14% of zx. For
        /// example, zx 10000 gives 612 at 12500 and 0 at 7500, so diff 1224; mist 1400 wins.
        /// </summary>
        private void UP56()
        {
            this.x = Math.Floor(this.zx * 1.25m * 100m) / 100m;
            this.UPTAB18();
            this.st1 = this.st;
            this.x = Math.Floor(this.zx * 0.75m * 100m) / 100m;
            this.UPTAB18();
            this.st2 = this.st;
            this.diff = (this.st1 - this.st2) * 2m;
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



        private void MSOLZ()
        {
            // This doubles the limit when kztab is 2, which is safe only because MPARA resets
            // solzfrei on each run.
            this.solzfrei *= this.kztab;
            if (this.jbmg > this.solzfrei)
            {
                // Takes the smaller of 5.5% and 20% of the excess over the limit. For example,
                // jbmg 1100 against 972 gives 60.50 versus 25.6, so 25.6.
                this.solzj = this.jbmg * 5.5m / 100m;
                this.solzj = Math.Floor(this.solzj * 100m) / 100m;
                this.solzmin = (this.jbmg - this.solzfrei) * 20m / 100m;
                if (this.solzmin < this.solzj)
                {
                    this.solzj = this.solzmin;
                }
                this.jw = this.solzj * 100m;
                this.UPANTEIL();
                this.solzlzz = this.anteil1;
            }
            else
            {
                this.solzlzz = 0m;
            }
            if (this.R > 0)
            {
                this.jw = this.jbmg * 100m;
                this.UPANTEIL();
                this.bk = this.anteil1;
            }
            else
            {
                this.bk = 0m;
            }
       }


        private void UPANTEIL()
        {
            // jw arrives scaled by 100, so flooring works at the hundredth of a unit. For an LZZ
            // outside 1 to 4, anteil1 keeps its previous value.
            if (this.LZZ == 1)
            {
                this.anteil1 = this.jw;
            }
            if (this.LZZ == 2)
            {
                this.anteil1 = this.jw / 12m;
                this.anteil1 = Math.Floor(this.anteil1);
            }
            if (this.LZZ == 3)
            {
                this.anteil1 = this.jw * 7m / 360m;
                this.anteil1 = Math.Floor(this.anteil1);
            }
            if (this.LZZ == 4)
            {
                this.anteil1 = this.jw / 360m;
                this.anteil1 = Math.Floor(this.anteil1);
            }
        }


        private void MSONST()
        {
            // Forces lzz to 1 so that the MRE4 and UPANTEIL calls made from here and from MVMT
            // treat amounts as annual; a zmvb of 0 counts as 12 months.
            this.lzz_temp = this.LZZ;
            this.lzz = 1;
            this.zmvb_temp = this.zmvb;
            if (this.ZMVB == 0)
            {
                this.zmvb = 12;
            }
            if (this.SONSTB == 0m)
            {
                this.vkvsonst = 0m;
                this.lstso = 0m;
                this.sts = 0m;
                this.solzs = 0m;
                this.bks = 0m;
            }
            else
            {
                // MOSONST first computes lstoso without the payment. The annual values are then
                // rebuilt with SONSTB, VBS and STERBE included, and taxed again.
                this.MOSONST();
                this.UPVKV();
                this.vkvsonst = this.vkv;
                this.zre4j = Math.Floor(this.JRE4 + this.SONSTB) / 100m;
                this.zvbezj = Math.Floor(this.JVBEZ + this.VBS) / 100m;
                this.vbezbso = this.STERBE;
                this.MRE4SONST();
                this.MLSTJAHR();
                this.wvfrbm = (this.zve - this.gfb) * 100m;
                if (this.wvfrbm < 0m)
                {
                    this.wvfrbm = 0m;
                }
                this.UPVKV();
                this.vkvsonst = this.vkv - this.VKVSONST;
                this.lstso = this.st * 100m;
                // Rounds down to a multiple of 100 in the ×100 unit. For example, lstso 520000 and
                // lstoso 400000 with F 1 give 120000.
                this.sts = Math.Floor((this.lstso - this.lstoso) * this.F / 100m) * 100m;
                if (this.STS < 0m)
                {
                    this.sts = 0m;
                }
                this.solzs = Math.Floor(this.STS * 5.5m / 100m);
                if (this.R > 0)
                {
                    this.bks = this.STS;
                }
                else
                {
                    this.bks = 0m;
                }
            }
        }


        private void MVMT()
        {
            if (this.VKAPA < 0m)
            {
                this.vkapa = 0m;
            }
            // lst1 is the tax without the multi-year amounts: lstso if MSONST produced one,
            // otherwise MOSONST's lstoso.
            if (this.VMT + this.VKAPA > 0m)
            {
                if (this.lstso == 0m)
                {
                    this.MOSONST();
                    this.lst1 = this.lstoso;
                }
                else
                {
                    this.lst1 = this.lstso;
                }
                this.vbezbso = this.STERBE + this.VKAPA;
                this.zre4j = Math.Floor(this.JRE4 + this.SONSTB + this.VMT + this.VKAPA) / 100m;
                this.zvbezj = Math.Floor(this.JVBEZ + this.VBS + this.VKAPA) / 100m;
                // kennvmt 2 makes MRE4ABZ subtract ENTSCH, and MLSTJAHR taxes everything in full
                // (lst3). kennvmt 1 then uses the fifth rule (lst2).
                this.kennvmt = 2;
                this.MRE4SONST();
                this.MLSTJAHR();
                this.lst3 = this.st * 100m;
                this.MRE4ABZ();
                this.zre4vp = this.zre4vp - (this.JRE4ENT / 100m + this.SONSTENT / 100m);
                this.kennvmt = 1;
                this.MLSTJAHR();
                this.lst2 = this.st * 100m;
                this.stv = this.lst2 - this.lst1;
                this.lst3 -= this.lst1;
                // The fifth-rule increase is capped by the full-taxation increase, floored at 0,
                // scaled by F and rounded down to a multiple of 100.
                if (this.lst3 < this.STV)
                {
                    this.stv = this.lst3;
                }
                if (this.STV < 0m)
                {
                    this.stv = 0m;
                }
                else
                {
                    this.stv *= this.F;
                    this.stv = Math.Floor(this.STV / 100m) * 100m;
                }
                this.solzv = Math.Floor(this.STV * 5.5m / 100m);
                if (this.R > 0)
                {
                    this.bkv = this.STV;
                }
                else
                {
                    this.bkv = 0m;
                }
            }
            else
            {
                this.stv = 0m;
                this.solzv = 0m;
                this.bkv = 0m;
            }
        }


        /// <summary>
        /// Recomputes the annual tax with JRE4, JVBEZ, JFREIB and JHINZU alone, and stores it ×100
        /// in lstoso as the baseline for MSONST and MVMT.
        /// </summary>
        private void MOSONST()
        {
            this.zre4j = this.JRE4 / 100m;
            this.zvbezj = this.JVBEZ / 100m;
            this.jlfreib = this.JFREIB / 100m;
            this.jlhinzu = this.JHINZU / 100m;
            this.MRE4();
            this.MRE4ABZ();
            this.zre4vp -= this.JRE4ENT / 100m;
            this.MZTABFB();
            this.vfrbs1 = (this.anp + this.fvb + this.fvbz) * 100m;
            this.MLSTJAHR();
            this.wvfrbo = (this.zve - this.gfb) * 100m;
            if (this.wvfrbo < 0m)
            {
                this.wvfrbo = 0m;
            }
            this.lstoso = this.st * 100m;
        }


        /// <summary>
        /// Swaps in fvbso and fvbzso before MRE4ABZ and MZTABFB so that both use the amounts that
        /// include the payment; vfrbs2 is measured against the vfrbs1 from MOSONST.
        /// </summary>
        private void MRE4SONST()
        {
            this.MRE4();
            this.fvb = this.fvbso;
            this.MRE4ABZ();
            this.zre4vp = this.zre4vp - this.JRE4ENT / 100m - this.SONSTENT / 100m;
            this.fvbz = this.fvbzso;
            this.MZTABFB();
            this.vfrbs2 = (anp + fvb + fvbz) * 100m - vfrbs1;
        }

        /// <summary>
        /// Piecewise tax on x. Up to gfb (9000) it is 0. Below 13997 and below 54950 it uses
        /// quadratic forms in y, with y truncated to 6 places. Below 260533 it is linear at 0.42,
        /// and above that linear at 0.45. For example, x 30000 gives y 1.6004 and st 5348, and x
        /// 60000 gives 16578.
        /// </summary>
        private void UPTAB18()
        {
            if (this.x < this.gfb + 1m)
            {
                this.st = 0m;
            }
            else if (this.x < 13997m)
            {
                this.y = (this.x - this.gfb) / 10000m;
                this.y = Math.Floor(this.y * 1000000m) / 1000000m;
                this.rw = this.y * 997.8m;
                this.rw += 1400m;
                this.st = Math.Floor(this.rw * this.y);
            }
            else if (this.x < 54950m)
            {
                this.y = (this.x - 13996m) / 10000m;
                this.y = Math.Floor(this.y * 1000000m) / 1000000m;
                this.rw = this.y * 220.13m;
                this.rw += 2397m;
                this.rw *= this.y;
                this.st = Math.Floor(this.rw + 948.49m);
            }
            else if (this.x < 260533m)
            {
                this.st = Math.Floor(this.x * 0.42m - 8621.75m);
            }
            else
            {
                this.st = Math.Floor(this.x * 0.45m - 16437.7m);
            }
            // Multiplies back the split made in UPMLST; kztab is 1 except for STKL 3.
            this.st *= this.kztab;
        }

        /// <summary>
        /// No setup of its own; the results exist only after LST has run.
        /// </summary>
        public PAP2018()
        {
        }

    }
}
