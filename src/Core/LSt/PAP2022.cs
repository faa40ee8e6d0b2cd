/*
 * Computes the yearly and per-period wage tax, the 5.5 percent surcharge and the bk amounts for
 * one set of inputs. LST(param) copies every input into fields, and LST() then runs a fixed chain
 * of steps: rates and limits, annualising, allowances, regular tax, tax on other payments (MSONST)
 * and tax on multi-year payments (MVMT). Every step reads and writes shared fields instead of
 * passing arguments, so the call order decides which values each step sees. Several helpers, such
 * as MRE4ABZ, MZTABFB and MLSTJAHR, are run again with changed fields to compute comparison taxes.
 * Input amounts are divided by 100 into working values, and results are multiplied back by 100.
 */
namespace KompaktRechner.Core.LSt
{
    using System;

    /// <summary>
    /// Berechnet die Lohnsteuer nach dem Programmablaufplan des Bundesministeriums der Finanzen
    /// (Programm LSt2022).
    /// </summary>
    public sealed class PAP2022 : PAP
    {
        /// <summary>
        /// Loads all inputs into the working fields and then runs the full computation, so every
        /// result reflects only this parameter set.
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
            this.mbv = param.MBV;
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
        /// InternClear comes first so that values from an earlier run cannot leak in. vbezbso and
        /// kennvmt are set to zero before MRE4 and MRE4ABZ because those methods read them, and
        /// MSONST and MVMT later set them to other values.
        /// </summary>
        public override void LST()
        {
            this.InternClear();
            this.MPARA();
            this.MRE4JL();
            this.vbezbso = 0;
            this.kennvmt = 0;
            this.MRE4();
            this.MRE4ABZ();
            this.MBERECH();
            this.MSONST();
            this.MVMT();
            // MSONST sets lzz to 1 and may set zmvb to 12 for its yearly computation, and it
            // stores the caller's values in the temp fields. Restoring them here leaves the inputs
            // as they were given.
            this.lzz = this.lzz_temp;
            this.zmvb = this.zmvb_temp;
        }

        /// <summary>
        /// Builds five tables with valid indexes 1 to 36, and index 0 is unused. Indexes 2 to 16
        /// fall by full steps and 17 to 36 by half steps. For example, tab2[16] = 3000 - 15*120 =
        /// 1200 and tab2[36] = 1200 - 20*60 = 0, and tab1, tab3 and tab5 also reach 0 at index 36.
        /// </summary>
        override protected void ParameterVersorgungsfreibetrag()
        {
            tab1 = new decimal[37];
            tab2 = new decimal[37];
            tab3 = new decimal[37];
            tab4 = new decimal[37];
            tab5 = new decimal[37];
            this.tab1[1] = 0.4m;
            this.tab2[1] = 3000;
            this.tab3[1] = 900;
            this.tab4[1] = 0.4m;
            this.tab5[1] = 1900;
            for (int i = 2; i < 17; i++)
            {
                this.tab1[i] = this.tab1[i - 1] - 16m / 1000m;
                this.tab2[i] = this.tab2[i - 1] - 120;
                this.tab3[i] = this.tab3[i - 1] - 36;
                // tab4[i] is derived from tab1[i-1], and because tab1[1] equals tab4[1] every tab4
                // entry matches the tab1 entry at the same index.
                this.tab4[i] = this.tab1[i - 1] - 16m / 1000m;
                this.tab5[i] = this.tab5[i - 1] - 76;
            }
            for (int i = 17; i < 37; i++)
            {
                this.tab1[i] = this.tab1[i - 1] - 8m / 1000m;
                this.tab2[i] = this.tab2[i - 1] - 60;
                this.tab3[i] = this.tab3[i - 1] - 18;
                this.tab4[i] = this.tab1[i - 1] - 8m / 1000m;
                this.tab5[i] = this.tab5[i - 1] - 38;
            }
            this.tab1[24] = 0.096m;
            this.tab4[24] = 0.096m;
        }

        /// <summary>
        /// Sets rates and limits for the current run. It has to run on every LST call because MSOLZ
        /// multiplies solzfrei in place, and without the reset here the value would grow with each
        /// run.
        /// </summary>
        void MPARA()
        {
            // bbgrv, rvsatzan and tbsvorv are only set when krv is below 2. For higher values
            // UPEVP sets vsp1 to 0 and never reads them.
            if (krv < 2)
            {
                if (krv == 0)
                {
                    bbgrv = 84600;
                }
                else
                {
                    bbgrv = 81000;
                }
                rvsatzan = 0.093m;
                tbsvorv = 0.88m;
            }
            bbgkvpv = 58050;
            // kvz is a percentage that is halved and added to 0.07, so kvz 1.3 gives 0.0065 + 0.07
            // = 0.0765.
            kvsatzan = kvz / 2m / 100m + 0.07m;
            kvsatzag = 0.0765m;
            if (pvs == 1)
            {
                pvsatzan = 0.02025m;
                pvsatzag = 0.01025m;
            }
            else
            {
                pvsatzan = 0.01525m;
                pvsatzag = 0.01525m;
            }
            // pvz adds 0.0035 only to the employee-side rate pvsatzan. The employer-side rate
            // stays as chosen by pvs.
            if (pvz == 1)
            {
                pvsatzan = pvsatzan + 0.0035m;
            }
            w1stkl5 = 11793m;
            w2stkl5 = 29298m;
            w3stkl5 = 222260m;
            gfb = 10347m;
            solzfrei = 16956m;
        }

        /// <summary>
        /// Turns period amounts into yearly values with /100. LZZ 1 is taken as is, 2 is multiplied
        /// by 12, 3 by 360/7 and any other value by 360. Weekly RE4 70000 gives floor(70000*360/7)
        /// = 3600000, and /100 gives 36000.
        /// </summary>
        void MRE4JL()
        {
            if (LZZ == 1)
            {
                zre4j = RE4 / 100;
                zvbezj = VBEZ / 100;
                jlfreib = LZZFREIB / 100;
                jlhinzu = LZZHINZU / 100;
            }
            else
            {
                if (LZZ == 2)
                {
                    zre4j = RE4 * 12m / 100;
                    zvbezj = VBEZ * 12m / 100;
                    jlfreib = LZZFREIB * 12m / 100;
                    jlhinzu = LZZHINZU * 12m / 100;
                }
                else
                {
                    // For LZZ 3 the result is floored before the division by 100, because 360/7 is
                    // not a whole number.
                    if (LZZ == 3)
                    {
                        zre4j = Math.Floor(RE4 * 360m / 7m) / 100;
                        zvbezj = Math.Floor(VBEZ * 360m / 7m) / 100;
                        jlfreib = Math.Floor(LZZFREIB * 360m / 7m) / 100;
                        jlhinzu = Math.Floor(LZZHINZU * 360m / 7m) / 100;
                    }
                    else
                    {
                        zre4j = RE4 * 360m / 100;
                        zvbezj = VBEZ * 360m / 100;
                        jlfreib = LZZFREIB * 360m / 100;
                        jlhinzu = LZZHINZU * 360m / 100;
                    }
                }
            }
            // Without AF the factor f is fixed at 1, so later products with F leave the tax
            // unchanged.
            if (this.AF == 0)
            {
                this.f = 1m;
            }
        }

        /// <summary>
        /// Works out the allowance amounts fvb, fvbz and their other-payment variants fvbso and
        /// fvbzso from the table row j. At the end it always runs MRE4ALTE, including when zvbezj
        /// is zero.
        /// </summary>
        void MRE4()
        {
            if (zvbezj == 0)
            {
                fvbz = 0;
                fvb = 0;
                fvbzso = 0;
                fvbso = 0;
            }
            else
            {
                // j is held to the table range: below 2006 it is 1, 2006 to 2039 map to 2 to 35,
                // and 2040 or later gives 36.
                if (VJAHR < 2006)
                {
                    j = 1;
                }
                else
                {
                    if (VJAHR < 2040)
                    {
                        j = VJAHR - 2004;
                    }
                    else
                    {
                        j = 36;
                    }
                }

                // For a yearly period the amounts are prorated over ZMVB months. Otherwise twelve
                // monthly payments plus VBEZS are assumed and the full table limits apply.
                if (LZZ == 1)
                {
                    vbezb = VBEZM * ZMVB + VBEZS;
                    hfvb = (tab2[j] / 12) * ZMVB;
                    fvbz = Math.Ceiling((tab3[j] / 12) * ZMVB);
                }
                else
                {
                    vbezb = VBEZM * 12 + VBEZS;
                    hfvb = tab2[j];
                    fvbz = tab3[j];
                }

                // vbezb is still a /100 input amount, so the division by 100 turns it into a
                // working value. For example, 300000 * 0.384 / 100 = 1152, which is then capped by
                // hfvb and by zvbezj.
                fvb = Math.Ceiling(vbezb * tab1[j] / 100m);
                if (fvb > hfvb)
                {
                    fvb = hfvb;
                }

                if (fvb > zvbezj)
                {
                    fvb = zvbezj;
                }

                // vbezbso is 0 in the regular pass and is set to STERBE (plus VKAPA in MVMT) in
                // later passes, so fvbso only grows there. It is capped at the full tab2 value.
                fvbso = Math.Ceiling(fvb + vbezbso * tab1[j] / 100m);

                if (fvbso > tab2[j])
                {
                    fvbso = tab2[j];
                }

                // fvbzso may not exceed the amount left after fvbso, and fvbz may not exceed what
                // is left after fvb. Both caps are rounded up.
                hfvbzso = (vbezb + vbezbso) / 100m - fvbso;
                fvbzso = Math.Ceiling(fvbz + vbezbso / 100m);
                if (fvbzso > hfvbzso)
                {
                    fvbzso = Math.Ceiling(hfvbzso);
                }

                if (fvbzso > tab3[j])
                {
                    fvbzso = tab3[j];
                }

                hfvbz = vbezb / 100m - fvb;
                if (fvbz > hfvbz)
                {
                    fvbz = Math.Ceiling(hfvbz);
                }
            }
            this.MRE4ALTE();
        }

        /// <summary>
        /// Computes alte from wages without the pension part, using row k of tab4 and the cap in
        /// tab5. For example, bmg 20000 with k = 1 gives 20000*0.4 = 8000, which is capped to 1900.
        /// </summary>
        void MRE4ALTE()
        {
            if (ALTER1 == 0)
            {
                alte = 0;
            }
            else
            {
                if (AJAHR < 2006)
                {
                    k = 1;
                }
                else
                {
                    if (AJAHR < 2040)
                    {
                        k = AJAHR - 2004;
                    }
                    else
                    {
                        k = 36;
                    }
                }
                bmg = zre4j - zvbezj;
                alte = Math.Ceiling(bmg * tab4[k]);
                hbalte = tab5[k];
                if (alte > hbalte)
                {
                    alte = hbalte;
                }
            }
        }

        /// <summary>
        /// Derives zre4, the base after allowances, and zvbez, the pension base. Both are floored
        /// at zero. zre4vp is rebuilt from zre4j on every call, which also undoes the in-place caps
        /// applied by UPEVP and MVSP.
        /// </summary>
        void MRE4ABZ()
        {
            zre4 = zre4j - FVB - ALTE - jlfreib + jlhinzu;
            if (zre4 < 0)
            {
                zre4 = 0;
            }

            zre4vp = zre4j;
            // kennvmt is only 2 during the full-income pass in MVMT, and only then is ENTSCH
            // removed from the contribution base.
            if (kennvmt == 2)
            {
                zre4vp = zre4vp - (ENTSCH / 100);
            }

            zvbez = zvbezj - FVB;
            if (zvbez < 0)
            {
                zvbez = 0;
            }
        }

        /// <summary>
        /// Computes the regular yearly tax lstjahr and its share for the period. With children a
        /// second tax is computed with kfb added to ztabfb, and that tax only feeds jbmg, the
        /// surcharge base. lstjahr itself is taken without kfb.
        /// </summary>
        void MBERECH()
        {
            this.MZTABFB();
            // vfrb is stored multiplied by 100, like the other reported values.
            vfrb = (anp + fvb + fvbz) * 100;
            this.MLSTJAHR();
            wvfrb = (zve - gfb) * 100;
            if (wvfrb < 0)
            {
                wvfrb = 0;
            }
            lstjahr = Math.Floor(st * F);
            this.UPLSTLZZ();
            this.UPVKVLZZ();
            // MRE4ABZ must run before the second MLSTJAHR because the first pass capped zre4vp in
            // place, first to bbgrv and then to the lower bbgkvpv. Without the reset the pension
            // contribution would be computed from the lower cap.
            if (zkf > 0)
            {
                ztabfb = ztabfb + kfb;
                this.MRE4ABZ();
                this.MLSTJAHR();
                jbmg = Math.Floor(st * F);
            }
            else
            {
                jbmg = lstjahr;
            }
            this.MSOLZ();
        }

        /// <summary>
        /// Builds ztabfb, the sum of allowances subtracted before the tax. anp is only granted
        /// below class 6, with at most 102 from the pension part and at most 1200 from the wage
        /// part. For example, zre4 30000 with no pension in class 1 gives ztabfb = efa + 1200 + 36.
        /// </summary>
        void MZTABFB()
        {
            anp = 0;
            if (zvbez >= 0 && zvbez < fvbz)
            {
                fvbz = zvbez;
            }

            // In class 6 both pension allowances fvbz and fvbzso are cleared.
            if (STKL < 6)
            {
                if (zvbez > 0)
                {
                    if (zvbez - FVBZ < 102)
                    {
                        anp = Math.Ceiling(zvbez - FVBZ);
                    }
                    else
                    {
                        anp = 102;
                    }
                }
            }
            else
            {
                fvbz = 0;
                fvbzso = 0;
            }

            if (STKL < 6)
            {
                if (zre4 > zvbez)
                {
                    if (zre4 - zvbez < 1200)
                    {
                        anp = Math.Ceiling(anp + zre4 - zvbez);
                    }
                    else
                    {
                        anp = anp + 1200;
                    }
                }
            }
            this.kztab = 1;
            // kztab is 2 only for class 3. UPMLST then halves the base and UPTAB22 doubles the
            // tax. The per-child amount kfb is halved in class 4 and is zero in classes 5 and 6.
            switch (STKL)
            {
                case 1:
                    this.sap = 36;
                    this.kfb = zkf * 8388;
                    break;
                case 2:
                    {
                        this.efa = 4008;
                        this.sap = 36;
                        this.kfb = zkf * 8388;
                        break;
                    }
                case 3:
                    {
                        this.kztab = 2;
                        this.sap = 36;
                        this.kfb = zkf * 8388;
                        break;
                    }
                case 4:
                    {
                        this.sap = 36;
                        this.kfb = zkf * 4194;
                        break;
                    }
                case 5:
                    {
                        this.sap = 36;
                        this.kfb = 0;
                        break;
                    }
                case 6:
                    {
                        this.kfb = 0;
                        break;
                    }
            }
            ztabfb = efa + anp + sap + fvbz;
        }

        /// <summary>
        /// Computes zve and the yearly tax st. When kennvmt is 1, the extra payments vmt and VKAPA
        /// are taxed by the fifth method: the tax on one fifth of them is multiplied by five.
        /// </summary>
        void MLSTJAHR()
        {
            this.UPEVP();
            if (kennvmt != 1)
            {
                zve = zre4 - ztabfb - vsp;
                zve = Math.Floor(zve * 100) / 100;
                this.UPMLST();
            }
            else
            {
                zve = zre4 - ztabfb - vsp - (vmt / 100) - (VKAPA / 100);
                zve = Math.Floor(zve * 100) / 100;
                // If the base without the extra payments is negative, the whole amount is divided
                // by 5 and the tax on it is multiplied by 5.
                if (zve < 0)
                {
                    zve = (zve + vmt / 100 + VKAPA / 100) / 5;
                    zve = Math.Floor(zve * 100) / 100;
                    this.UPMLST();
                    st = st * 5;
                }
                else
                {
                    // Here the tax is taken on the base and on the base plus one fifth of the
                    // extras, and five times the difference is added. With extras of 1000000 (/500
                    // = 2000) on zve 40000, this gives st(40000) + 5*(st(42000) - st(40000)).
                    this.UPMLST();
                    stovmt = st;
                    zve = zve + (VMT + VKAPA) / 500;
                    zve = Math.Floor(zve * 100) / 100;
                    this.UPMLST();
                    st = (st - stovmt) * 5 + stovmt;
                }
            }
        }

        /// <summary>
        /// Converts the yearly vkv to the pay period through UPANTEIL.
        /// </summary>
        void UPVKVLZZ()
        {
            this.UPVKV();
            this.jw = this.vkv;
            this.UPANTEIL();
            this.vkvlzz = this.anteil1;
        }

        /// <summary>
        /// vkv is only non-zero when PKV is above 0, and it is the larger of vsp2 and vsp3,
        /// multiplied by 100.
        /// </summary>
        void UPVKV()
        {
            if (PKV > 0)
            {
                if (vsp2 > vsp3)
                {
                    vkv = vsp2 * 100;
                }
                else
                {
                    vkv = vsp3 * 100;
                }
            }
            else
            {
                vkv = 0;
            }
        }

        /// <summary>
        /// LSTJAHR is multiplied by 100 before UPANTEIL, so the period share keeps the same scale
        /// as the inputs.
        /// </summary>
        void UPLSTLZZ()
        {
            jw = LSTJAHR * 100;
            this.UPANTEIL();
            lstlzz = anteil1;
        }

        /// <summary>
        /// zvefaktor keeps zve before the clamp. A base below 1 is treated as 0, and otherwise x is
        /// the base divided by kztab and rounded down. Classes 1 to 4 use UPTAB22 and classes 5 and
        /// 6 use MST56.
        /// </summary>
        void UPMLST()
        {
            zvefaktor = zve;
            if (zve < 1)
            {
                zve = 0;
                x = 0;
            }
            else
            {
                x = Math.Floor(zve / kztab);
            }

            if (STKL < 5)
            {
                this.UPTAB22();
            }
            else
            {
                this.MST56();
            }
        }

        /// <summary>
        /// Computes the contribution deductions and keeps in vsp the larger of vspn and the MVSP
        /// result. For example, zre4vp 40000 gives vsp1 = floor(0.093 * 35200) = 3273.60 and vsp2 =
        /// 4800 capped to 1900, so vspn = ceil(5173.60) = 5174.
        /// </summary>
        void UPEVP()
        {
            if (KRV > 1)
            {
                vsp1 = 0;
            }
            else
            {
                //Begrenzung des Arbeitslohns zur RV auf die Beitragsbemessungsgrenze
                if (zre4vp > bbgrv)
                {
                    zre4vp = bbgrv;
                }
                vsp1 = Math.Floor(tbsvorv * zre4vp * 100) / 100; //Die Produktgröße wird auf 2 Dezimalstellen abgeschnitten
                vsp1 = Math.Floor(rvsatzan * vsp1 * 100) / 100; //Die Produktgröße wird auf 2 Dezimalstellen abgeschnitten
            }

            // vsp2 uses zre4vp after the pension cap and is limited to 3000 in class 3 and to 1900
            // otherwise.
            vsp2 = Math.Floor(0.12m * zre4vp * 100) / 100;
            if (STKL == 3)
            {
                vhb = 3000;
            }
            else
            {
                vhb = 1900;
            }

            if (vsp2 > vhb)
            {
                vsp2 = vhb;
            }
            vspn = Math.Ceiling(vsp1 + vsp2);
            this.MVSP();
            // MVSP has just overwritten vsp, so the comparison with vspn has to come after that
            // call.
            if (vspn > VSP)
            {
                vsp = vspn;
            }
        }

        /// <summary>
        /// Caps zre4vp in place at bbgkvpv. The caller sees this lowered value until MRE4ABZ
        /// rebuilds it.
        /// </summary>
        void MVSP()
        {
            if (zre4vp > bbgkvpv)
            {
                zre4vp = bbgkvpv;
            }
            if (PKV > 0)
            {
                if (STKL == 6)
                {
                    vsp3 = 0;
                }
                else
                {
                    // PKPV is a monthly amount, so it is multiplied by 12, floored and then
                    // divided by 100. With PKV 2, the employer-side part computed from zre4vp is
                    // subtracted.
                    vsp3 = Math.Floor(PKPV * 12) /100;
                    if (PKV == 2)
                    {
                        vsp3 = Math.Floor((vsp3 - zre4vp * (kvsatzag + pvsatzag)) * 100) / 100;
                    }
                }
            }
            else
            {
                // Without PKV the deduction is zre4vp times the employee-side health and care
                // rates set in MPARA.
                vsp3 = Math.Floor(zre4vp * (kvsatzan + pvsatzan) * 100) / 100;
            }

            vsp = Math.Ceiling(vsp3 + vsp1);
        }

        /// <summary>
        /// Computes the tax for classes 5 and 6 from the UP56 method with the thresholds w1stkl5,
        /// w2stkl5 and w3stkl5. Above w2stkl5 the tax at w2stkl5 is extended at 0.42, and above
        /// w3stkl5 at 0.45.
        /// </summary>
        void MST56()
        {
            zzx = x;
            if (zzx > w2stkl5)
            {
                zx = w2stkl5;
                this.UP56();
                if (zzx > w3stkl5)
                {
                    st = Math.Floor(st + (w3stkl5 - w2stkl5) * 0.42m);
                    st = Math.Floor(st + (zzx - w3stkl5) * 0.45m);
                }
                else
                {
                    st = st + (zzx - w2stkl5) * 0.42m;
                    st = Math.Floor(st);
                }
            }
            else
            {
                zx = zzx;
                this.UP56();
                // Between w1stkl5 and w2stkl5 the result is the smaller of the UP56 tax at zzx and
                // the tax at w1stkl5 plus 42 percent of the excess.
                if (zzx > w1stkl5)
                {
                    vergl = st;
                    zx = w1stkl5;
                    this.UP56();
                    hoch = Math.Floor(st + (zzx - w1stkl5) * 0.42m);
                    if (hoch < vergl)
                    {
                        st = hoch;
                    }
                    else
                    {
                        st = vergl;
                    }
                }
            }
        }

        /// <summary>
        /// Takes twice the difference between the table tax at 1.25*zx and at 0.75*zx, but never
        /// less than floor(14 percent of zx). It overwrites x, so callers must not rely on x
        /// afterwards.
        /// </summary>
        void UP56()
        {
            x = Math.Floor(zx * 1.25m * 100) / 100;
            this.UPTAB22();
            st1 = st;
            x = Math.Floor(zx * 0.75m * 100) / 100;
            this.UPTAB22();
            st2 = st;
            diff = (st1 - st2) * 2;
            mist = Math.Floor(zx * 0.14m);
            if (mist > diff)
            {
                st = mist;
            }
            else
            {
                st = diff;
            }
        }

        /// <summary>
        /// Computes the yearly surcharge on jbmg and its period share, and the bk share when R is
        /// above 0.
        /// </summary>
        void MSOLZ()
        {
            // The threshold is doubled in place for class 3, and MSOLZSTS and MVMT later compare
            // against this doubled value.
            this.solzfrei = this.solzfrei * kztab;
            if (jbmg > solzfrei)
            {
                // The surcharge is the smaller of 5.5 percent of jbmg and 11.9 percent of the
                // excess over solzfrei. For jbmg 18000 and threshold 16956 this gives min(990,
                // 124.23) = 124.23, and monthly floor(12423/12) = 1035.
                solzj = jbmg * 0.055m;
                solzj = Math.Floor(solzj * 100) / 100;
                solzmin = (jbmg - solzfrei) * 0.119m;
                solzmin = Math.Floor(solzmin * 100) / 100;
                if (solzmin < solzj)
                {
                    solzj = solzmin;
                }
                jw = solzj * 100;
                this.UPANTEIL();
                solzlzz = anteil1;
            }
            else
            {
                solzlzz = 0;
            }
            if (R > 0)
            {
                jw = jbmg * 100;
                this.UPANTEIL();
                bk = anteil1;
            }
            else
            {
                bk = 0;
            }
        }

        /// <summary>
        /// Splits a yearly value in jw into the share for the period LZZ. Monthly, weekly (7/360)
        /// and daily (1/360) shares are rounded down. For LZZ 1 the value is passed through
        /// unchanged, and for values outside 1 to 4 anteil1 is left as it was.
        /// </summary>
        void UPANTEIL()
        {
            if (LZZ == 1)
            {
                this.anteil1 = this.jw;
                return;
            }
            if (LZZ == 2)
            {
                this.anteil1 = this.jw / 12;
                this.anteil1 = Math.Floor(this.anteil1);
                return;
            }
            if (LZZ == 3)
            {
                this.anteil1 = this.jw * 7 / 360;
                this.anteil1 = Math.Floor(this.anteil1);
                return;
            }
            if (LZZ == 4)
            {
                this.anteil1 = this.jw / 360;
                this.anteil1 = Math.Floor(this.anteil1);
            }
        }

        /// <summary>
        /// Computes the tax on other payments as the difference between the yearly tax with and
        /// without them. It works on a yearly basis by forcing lzz to 1 and, when ZMVB is 0, zmvb
        /// to 12.
        /// </summary>
        void MSONST()
        {
            this.lzz_temp = LZZ;
            lzz = 1;
            this.zmvb_temp = ZMVB;
            if (ZMVB == 0)
            {
                zmvb = 12;
            }

            // With no SONSTB and no MBV all other-payment results are cleared and the comparison
            // passes are skipped.
            if (SONSTB == 0m && MBV == 0m)
            {
                this.vkvsonst = 0m;
                this.lstso = 0m;
                this.sts = 0m;
                this.solzs = 0m;
                this.bks = 0m;
            }
            else
            {
                // MOSONST must run first: it supplies the tax without the payment (lstoso) and
                // vfrbs1, and MRE4SONST subtracts vfrbs1 afterwards.
                this.MOSONST();
                this.UPVKV();
                this.vkvsonst = vkv;
                zre4j = Math.Floor(JRE4 + SONSTB) / 100;
                zvbezj = Math.Floor(JVBEZ + VBS) / 100;
                vbezbso = STERBE;
                this.MRE4SONST();
                this.MLSTJAHR();
                wvfrbm = (zve - gfb) * 100;
                if (wvfrbm < 0)
                {
                    wvfrbm = 0;
                }

                this.UPVKV();
                vkvsonst = vkv - VKVSONST;
                lstso = st * 100;
                // The difference is multiplied by F and rounded down to whole units, then scaled
                // back. For example, 512345 - 480000 = 32345, which becomes 323 and then 32300.
                sts = Math.Floor((lstso - lstoso) * F / 100) * 100;
                STSMIN();
            }
        }

        /// <summary>
        /// Handles a negative sts: with MBV it is added to lstlzz, solzlzz and bk, each floored at
        /// zero, and then sts and solzs are cleared. Otherwise the surcharge on sts is computed.
        /// bks follows sts only when R is above 0.
        /// </summary>
        void STSMIN()
        {
            if (STS < 0)
            {
                if (MBV != 0)
                {
                    lstlzz += sts;
                    if (lstlzz < 0)
                    {
                        lstlzz = 0;
                    }
                    solzlzz = Math.Floor(solzlzz + sts * 0.055m);
                    if (solzlzz < 0)
                    {
                        solzlzz = 0;
                    }
                    bk += sts;
                    if (bk < 0)
                    {
                        bk = 0;
                    }
                }
                sts = 0;
                solzs = 0;
            }
            else
            {
                this.MSOLZSTS();
            }

            if (R > 0)
            {
                bks = sts;
            }
            else
            {
                bks = 0;
            }
        }

        /// <summary>
        /// Works out the surcharge on sts. The test uses the tax on zve less kfb against the
        /// threshold doubled by MSOLZ, and solzs is floor(5.5 percent of sts).
        /// </summary>
        void MSOLZSTS()
        {
            if (zkf > 0)
            {
                solzszve = zve - kfb;
            }
            else
            {
                solzszve = zve;
            }

            if (solzszve < 1)
            {
                solzszve = 0;
                x = 0;
            }
            else
            {
                x = solzszve / kztab;
                x = Math.Floor(x);
            }

            if (STKL < 5)
            {
                this.UPTAB22();
            }
            else
            {
                this.MST56();
            }
            solzsbmg = st * F;
            solzsbmg = Math.Floor(solzsbmg);
            if (solzsbmg > solzfrei)
            {
                solzs = sts * 0.055m;
                solzs = Math.Floor(solzs);
            }
            else
            {
                solzs = 0;
            }
        }

        /// <summary>
        /// Computes the tax on multi-year payments VMT and VKAPA as the smaller of the full-tax
        /// increase (lst3) and the fifth-method increase (lst2) over the base tax lst1. A negative
        /// VKAPA is treated as 0.
        /// </summary>
        void MVMT()
        {
            if (VKAPA < 0)
            {
                vkapa = 0;
            }

            if (VMT + VKAPA > 0)
            {
                // The base is lstso when MSONST produced one. Otherwise MOSONST is run here to get
                // the tax without any other payments.
                if (lstso == 0)
                {
                    this.MOSONST();
                    lst1 = lstoso;
                }
                else
                {
                    lst1 = lstso;
                }

                vbezbso = STERBE + VKAPA;
                zre4j = Math.Floor(JRE4 + SONSTB + VMT + VKAPA) / 100;
                zvbezj = Math.Floor(JVBEZ + VBS + VKAPA) / 100;
                // With kennvmt 2, MRE4ABZ removes ENTSCH from the contribution base, and MLSTJAHR
                // taxes everything in full to get lst3.
                kennvmt = 2;
                this.MRE4SONST();
                this.MLSTJAHR();
                lst3 = st * 100;
                // MRE4ABZ rebuilds zre4vp after the caps of the previous pass, and kennvmt 1 then
                // makes MLSTJAHR use the fifth method for lst2.
                this.MRE4ABZ();
                zre4vp = zre4vp - (JRE4ENT / 100) - (SONSTENT / 100);
                kennvmt = 1;
                this.MLSTJAHR();
                lst2 = st * 100;
                stv = lst2 - lst1;
                lst3 = lst3 - lst1;
                if (lst3 < STV)
                {
                    stv = lst3;
                }
                // A negative result becomes 0. Otherwise it is multiplied by F and rounded down to
                // whole units, still multiplied by 100.
                if (STV < 0)
                {
                    stv = 0;
                }
                else
                {
                    stv = STV * F;
                    stv = Math.Floor(STV / 100) * 100;
                }
                // stv is multiplied by 100, so it is divided by 100 before it is added to jbmg for
                // the threshold test.
                solzvbmg = stv / 100 + jbmg;
                if (solzvbmg > solzfrei)
                {
                    solzv = stv * 0.055m;
                    solzv = Math.Floor(solzv);
                }
                else
                {
                    solzv = 0;
                }
                if (R > 0)
                {
                    bkv = STV;
                }
                else
                {
                    bkv = 0;
                }
            }
            else
            {
                stv = 0;
                solzv = 0;
                bkv = 0;
            }
        }

        /// <summary>
        /// Computes the yearly tax without other payments, lstoso, from JRE4, JVBEZ, jfreib and
        /// jhinzu. It runs the same steps as the regular pass and also sets vfrbs1 and wvfrbo.
        /// </summary>
        void MOSONST()
        {
            zre4j = JRE4 / 100;
            zvbezj = JVBEZ / 100;
            jlfreib = jfreib / 100;
            jlhinzu = jhinzu / 100;
            this.MRE4();
            this.MRE4ABZ();
            zre4vp = zre4vp - (JRE4ENT / 100);
            this.MZTABFB();
            vfrbs1 = (anp + fvb + fvbz) * 100;
            this.MLSTJAHR();
            wvfrbo = (zve - gfb) * 100;
            if (wvfrbo < 0)
            {
                wvfrbo = 0;
            }

            lstoso = st * 100;
        }

        /// <summary>
        /// Runs MRE4 and then replaces fvb and fvbz with the other-payment values fvbso and fvbzso
        /// before the deduction and allowance steps. mbv is added to the contribution base. vfrbs2
        /// is the increase over vfrbs1 from MOSONST.
        /// </summary>
        void MRE4SONST()
        {
            this.MRE4();
            fvb = fvbso;
            this.MRE4ABZ();
            zre4vp = zre4vp + (mbv / 100) - (JRE4ENT / 100) - (SONSTENT / 100);
            fvbz = fvbzso;
            this.MZTABFB();
            vfrbs2 = (anp + fvb + fvbz) * 100 - vfrbs1;
        }

        /// <summary>
        /// Looks up the tax for x in four zones: 0 up to gfb, two quadratic zones, then linear
        /// zones at 0.42 and 0.45. For example, x 12347 gives y = 0.2, rw = 1617.734 and st =
        /// floor(323.5468) = 323. The final multiplication by kztab doubles the tax for class 3,
        /// whose base was halved.
        /// </summary>
        void UPTAB22()
        {
            if (x < gfb + 1)
            {
                st = 0;
            }
            else
            {
                if (x < 14927)
                {
                    y = (x - gfb) / 10000;
                    y = Math.Floor(y * 1000000) / 1000000;
                    rw = y * 1088.67m;
                    rw = rw + 1400;
                    st = Math.Floor(rw * y);
                }
                else
                {
                    if (x < 58597)
                    {
                        y = (x - 14926) / 10000;
                        y = Math.Floor(y * 1000000) / 1000000;
                        rw = y * 206.43m;
                        rw = rw + 2397;
                        rw = rw * y;
                        st = Math.Floor(rw + 869.32m);
                    }
                    else
                    {
                        // For example, x 60000 gives floor(25200 - 9336.45) = 15863.
                        if (x < 277826)
                        {
                            st = Math.Floor(x * 0.42m - 9336.45m);
                        }
                        else
                        {
                            st = Math.Floor(x * 0.45m - 17671.20m);
                        }
                    }
                }
            }
            this.st = this.st * kztab;
        }
    }
}
