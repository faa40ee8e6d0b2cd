/*
 * Computes an annual income tax from a PAPEingabe, its share for the pay period, a 5.5% surcharge,
 * a further base bk when R is above zero, and separate amounts for a one-off payment and for
 * VMT/VKAPA. LST copies the inputs into fields and then runs a fixed chain: rates, annual amounts,
 * pension and age allowances, taxable income, the tariff, and the split back to the pay period.
 * All steps share mutable fields (zre4j, zre4vp, zve, x, st, jw, anteil1 and more), so each method
 * reads what an earlier one wrote and overwrites values that later passes reuse. Money inputs are
 * in hundredths and are divided by 100 for the tariff; results are multiplied back by 100.
 */
using System;

namespace KompaktRechner.Core.LSt
{
    public sealed class PAP2024 : PAP
    {
        /// <summary>
        /// Copies every input into its field and then runs the parameterless calculation on those
        /// fields.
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
            LST();
        }

        public override void LST() 
        {
            // Order matters: MPARA sets the rates that UPEVP and MVSP read, and MRE4JL produces
            // the annual amounts that MRE4 and MRE4ABZ consume.
            InternClear();
            MPARA();
            MRE4JL();
            // vbezbso and kennvmt must be zero for the regular pass, because MRE4 and MRE4ABZ
            // branch on them; MSONST and MVMT set them for their own passes.
            vbezbso = 0m;
            kennvmt = 0;
            MRE4();
            MRE4ABZ();
            MBERECH();
            MSONST();
            MVMT();
            // MSONST forced lzz to 1 and zmvb to 12 for its annual pass, so the saved values are
            // put back here.
            lzz = lzz_temp;
            zmvb = zmvb_temp;
        }

        #region Parameter SV

        /// <summary>
        /// Builds five tables indexed 1 to 36 (index 0 unused): tab1 is a rate and tab2/tab3 are
        /// caps for the pension allowances, tab4/tab5 a rate and cap for the age allowance. From
        /// 0.40, 3000, 900 at index 1 the first loop reaches 0.16, 1200, 360 at index 16, and the
        /// second reaches 0, 0, 0 at index 36.
        /// </summary>
        protected override void ParameterVersorgungsfreibetrag()
        {

            tab1 = new decimal[37];
            tab2 = new decimal[37];
            tab3 = new decimal[37];
            tab4 = new decimal[37];
            tab5 = new decimal[37];

            tab1[1] = 0.40m;
            tab2[1] = 3000m;
            tab3[1] = 900m;
            tab4[1] = 0.40m;
            tab5[1] = 1900m;

            for (int i = 2; i < 17; i++)
            {
                tab1[i] = tab1[i - 1] - 0.016m;
                tab2[i] = tab2[i - 1] - 120m;
                tab3[i] = tab3[i - 1] - 36m;
                tab4[i] = tab1[i - 1] - 0.0160m;
                tab5[i] = tab5[i - 1] - 76m;
            }

            for (int i = 17; i < 37; i++)
            {
                tab1[i] = tab1[i - 1] - 0.008m;
                tab2[i] = tab2[i - 1] - 60m;
                tab3[i] = tab3[i - 1] - 18m;
                tab4[i] = tab1[i - 1] - 0.008m;
                tab5[i] = tab5[i - 1] - 38m;
                // Index 24 gets the same value the step arithmetic yields (0.104 minus 0.008).
                tab1[24] = 0.096m;
                tab4[24] = 0.096m;
            }
        }
        #endregion

        private void MPARA()
        {
            // KRV 0 or 1 picks the pension cap; with 2 or more, bbgrv and rvsatzan are not set
            // here because UPEVP then sets vsp1 to zero.
            if (KRV < 2)
            {
                if (KRV == 0)
                    bbgrv = 90600m;
                else
                    bbgrv = 89400m;
                rvsatzan = 0.093m;
            }

            bbgkvpv = 62100m;
            // kvz is a percentage that is halved: kvz 1.7 gives 0.0085 + 0.07 = 0.0785.
            kvsatzan = kvz/2/100 + 0.07m;
            kvsatzag = 0.0785m;

            if (PVS == 1)
            {
                pvsatzan = 0.022m;
                pvsatzag = 0.012m;
            }
            else
            {
                pvsatzan = 0.017m;
                pvsatzag = 0.017m;
            }
            // PVZ 1 raises the employee rate; otherwise each unit of PVA lowers it by 0.0025, e.g.
            // PVS 0 and PVA 2 give 0.017 − 0.005 = 0.012.
            if (PVZ == 1)
                pvsatzan += 0.006m;
            else
                pvsatzan -= PVA * 0.0025m;

            // Thresholds for MST56 and the basic allowance gfb used by UPTAB24; MSOLZ later
            // multiplies solzfrei by kztab.
            w1stkl5 = 13279m;
            w2stkl5 = 33380m;
            w3stkl5 = 222260m;
            gfb = 11604m;
            solzfrei = 18130m;
        }

        /// <summary>
        /// Turns period amounts into annual whole-unit amounts by LZZ: 1 already annual, 2 monthly
        /// times 12, 3 weekly times 360/7 floored, any other value daily times 360. Example LZZ 2
        /// with RE4 300000 gives zre4j 36000; LZZ 3 with RE4 70000 gives floor(3600000)/100 =
        /// 36000.
        /// </summary>
        private void MRE4JL()
        {
            if (LZZ == 1)
            {
                zre4j = RE4 / 100;
                zvbezj = VBEZ / 100;
                jlfreib = LZZFREIB / 100;
                jlhinzu = LZZHINZU / 100;
            }
            else if (LZZ == 2)
            {
                zre4j = RE4 * 12 / 100;
                zvbezj = VBEZ * 12 / 100;
                jlfreib = LZZFREIB * 12 / 100;
                jlhinzu = LZZHINZU * 12 / 100;
            }
            else if (LZZ == 3)
            {
                zre4j = System.Math.Floor(RE4 * 360 / 7) / 100;
                zvbezj = System.Math.Floor(VBEZ * 360 / 7) / 100;
                jlfreib = System.Math.Floor(LZZFREIB * 360 / 7) / 100;
                jlhinzu = System.Math.Floor(LZZHINZU * 360 / 7) / 100;
            }
            else
            {
                zre4j = RE4 * 360 / 100;
                zvbezj = VBEZ * 360 / 100;
                jlfreib = LZZFREIB * 360 / 100;
                jlhinzu = LZZHINZU * 360 / 100;
            }
            // With AF 0 the factor f is set to 1, so every later multiplication by f leaves the
            // tax unchanged.
            if (AF == 0)
                f = 1m;
        }

        /// <summary>
        /// Derives the pension allowance fvb and its surcharge fvbz, plus the variants fvbso and
        /// fvbzso that also include vbezbso, from the table row j; with no pension income all four
        /// are zero.
        /// </summary>
        private void MRE4()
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
                // VJAHR picks the table row: before 2006 row 1, from 2006 to 2039 the year minus
                // 2004, later row 36.
                if (VJAHR < 2006)
                    j = 1;
                else if (VJAHR < 2040)
                    j = VJAHR - 2004;
                else
                    j = 36;
                // For an annual period the pension is prorated by ZMVB months; otherwise twelve
                // times VBEZM plus VBEZS is used.
                if (LZZ == 1)
                {
                    vbezb = VBEZM * ZMVB + VBEZS;
                    hfvb = tab2[j] / 12 * ZMVB;
                    fvbz = System.Math.Ceiling(tab3[j] / 12 * ZMVB);
                }
                else
                {
                    vbezb = VBEZM * 12 + VBEZS;
                    hfvb = tab2[j];
                    fvbz = tab3[j];
                }

                // vbezb is in hundredths and tab1 is a rate, so dividing by 100 gives whole units.
                // Example VJAHR 2020, j 16, vbezb 1200000: ceil(1200000 × 0.16 / 100) = 1920, then
                // capped by hfvb 1200.
                fvb = System.Math.Ceiling(vbezb * tab1[j] / 100);
                if (fvb > hfvb)
                    fvb = hfvb;
                if (fvb > zvbezj)
                    fvb = zvbezj;

                // Variant including vbezbso, read by MRE4SONST; it is capped by the full-year tab2
                // value rather than by hfvb.
                fvbso = System.Math.Ceiling(fvb + vbezbso * tab1[j] / 100);
                if (fvbso > tab2[j])
                    fvbso = tab2[j];

                // The surcharge may not exceed what remains of the pension after the allowance;
                // fvbzso is also capped by tab3.
                hfvbzso = (vbezb + vbezbso) / 100 - fvbso;
                fvbzso = System.Math.Ceiling(fvbz + vbezbso / 100);
                if (fvbzso > hfvbzso)
                    fvbzso = System.Math.Ceiling(hfvbzso);
                if (fvbzso > tab3[j])
                    fvbzso = tab3[j];

                hfvbz = vbezb / 100 - fvb;

                if (fvbz > hfvbz)
                    fvbz = System.Math.Ceiling(hfvbz);
            }

            // MRE4ALTE runs after the pension values and uses the zre4j and zvbezj set by the
            // caller.
            MRE4ALTE();
        }


        /// <summary>
        /// Age allowance: zero when ALTER1 is 0; row k comes from AJAHR as j comes from VJAHR, and
        /// only non-pension wages count. Example k 1, bmg 50000: ceil(50000 × 0.40) = 20000, capped
        /// by tab5[1] at 1900.
        /// </summary>
        private void MRE4ALTE()
        {

            if (ALTER1 == 0)
            {
                alte = 0;
                return;
            }
            if (AJAHR < 2006)
                k = 1;
            else if (AJAHR < 2040)
                k = AJAHR - 2004;
            else
                k = 36;

            bmg = zre4j - zvbezj;
            alte = System.Math.Ceiling(bmg * tab4[k]);
            hbalte = tab5[k];
            if (alte > hbalte)
                alte = hbalte;
        }

        private void MRE4ABZ()
        {
            // Subtracts the pension and age allowances and the annual free amount, adds the annual
            // add-on, and clamps at zero.
            zre4 = zre4j - FVB - ALTE - jlfreib + jlhinzu;
            if (zre4 < 0)
                zre4 = 0;

            // zre4vp is the base for the contribution allowance; in the kennvmt 2 pass of MVMT the
            // ENTSCH amount is left out.
            zre4vp = zre4j;
            if (kennvmt == 2)
                zre4vp -= ENTSCH / 100m;

            zvbez = zvbezj - FVB;

            if (zvbez < 0)
                zvbez = 0;
        }

        /// <summary>
        /// lstjahr is computed without child allowances; when zkf is positive, kfb is added to
        /// ztabfb and the tax is redone only to obtain jbmg, the base for the surcharge and bk.
        /// </summary>
        private void MBERECH()
        {
            MZTABFB();
            vfrb = (anp + fvb + fvbz) * 100m;
            MLSTJAHR();

            wvfrb = (zve - gfb) * 100m;
            if (wvfrb < 0)
                wvfrb = 0;

            // f scales the tax and the result is floored to whole units.
            lstjahr = System.Math.Floor(st * f);

            UPLSTLZZ();
            UPVKVLZZ();
            if (zkf > 0)
            {
                // MRE4ABZ resets zre4vp, which UPEVP and MVSP capped during the first run, before
                // MLSTJAHR runs again.
                ztabfb += kfb;
                MRE4ABZ();
                MLSTJAHR();
                jbmg = System.Math.Floor(st * f);
            }

            else
                jbmg = lstjahr;


            MSOLZ();
        }

        /// <summary>
        /// Sums the allowances built into the tariff (efa, the lump sum anp, sap and fvbz) and sets
        /// kfb and kztab from the class stkl.
        /// </summary>
        private void MZTABFB()
        {
            anp = 0;

            // fvbz may not exceed the pension left after fvb.
            if (zvbez >= 0 && zvbez < fvbz)
                fvbz = zvbez;

            if (stkl < 6)
            {

                if (zvbez > 0)
                {
                    // Pension lump sum is the remainder up to 102: zvbez − FVBZ of 50.2 gives ceil
                    // 51.
                    if (zvbez - FVBZ < 102)
                        anp = System.Math.Ceiling(zvbez - FVBZ);
                    else
                        anp = 102;
                }


            }
            else
            {
                // Class 6 gets no pension surcharge in either variant.
                fvbz = 0;
                fvbzso = 0;
            }
            // Wage lump sum of up to 1230 on wages above pensions, added to any pension lump sum;
            // a difference of 1000.4 gives anp + 1000.4, rounded up.
            if (stkl < 6 && zre4 > zvbez)
            {
                if (zre4 - zvbez < 1230)
                    anp = System.Math.Ceiling(anp + zre4 - zvbez);
                else
                    anp += 1230;
            }

            // kztab 2 in class 3 makes UPMLST halve the income and UPTAB24 double the tax; class 4
            // gets half the per-child amount.
            kztab = 1;
            switch (stkl)
            {
                case 1:
                    sap = 36m;
                    kfb = zkf * 9312;
                    break;

                case 2:
                    efa = 4260m;
                    sap = 36m;
                    kfb = zkf * 9312;
                    break;

                case 3:
                    kztab = 2;
                    sap = 36m;
                    kfb = zkf * 9312;
                    break;

                case 4:
                    sap = 36m;
                    kfb = zkf * 4656;
                    break;

                case 5:
                    sap = 36m;
                    kfb = 0;
                    break;
                case 6:
                    kfb = 0;
                    break;
            }
            ztabfb = efa + anp + sap + fvbz;
        }


        /// <summary>
        /// Computes zve and the tariff st. With kennvmt 1, vmt and VKAPA are taxed at five times
        /// the tax on a fifth of them: tax without them is kept in stovmt, a fifth is added, and
        /// the increase is multiplied by 5.
        /// </summary>
        private void MLSTJAHR()
        {
            // UPEVP sets vsp, which the zve formula subtracts, so it must run first.
            UPEVP();

            if (kennvmt != 1)
            {
                zve = zre4 - ztabfb - vsp;
                // Truncates to two decimals, e.g. 1234.567 becomes 1234.56.
                zve = System.Math.Floor(zve * 100) / 100;
                UPMLST();
                return;
            }
            zve = zre4 - ztabfb - vsp - vmt / 100 - VKAPA / 100;
            zve = System.Math.Floor(zve * 100) / 100;
            
            // When the remaining income is negative, the whole income is divided by 5 and the tax
            // on it multiplied by 5.
            if (zve < 0)
            {

                zve = (zve + vmt / 100 + VKAPA / 100m) / 5m;
                zve = System.Math.Floor(zve * 100) / 100;
                UPMLST();
                st = st * 5;
                return;
            }

            UPMLST();
            stovmt = st;
            zve = zve + (VMT + VKAPA) / 500m;
            zve = System.Math.Floor(zve * 100) / 100;
            UPMLST();
            st = (st - stovmt) * 5m + stovmt;
        }


        /// <summary>
        /// Period share of vkv, using jw and UPANTEIL.
        /// </summary>
        private void UPVKVLZZ()
        {
            UPVKV();
            jw = vkv;
            UPANTEIL();
            vkvlzz = anteil1;
        }

        /// <summary>
        /// With PKV above 0 the larger of vsp2 and vsp3 is taken, in hundredths; otherwise vkv is
        /// 0.
        /// </summary>
        private void UPVKV()
        {
            if (PKV > 0)
            {
                if (vsp2 > vsp3)
                    vkv = vsp2 * 100;
                else
                    vkv = vsp3 * 100;
            }
            else
                vkv = 0;
        }

        /// <summary>
        /// Period share of the annual tax; jw is in hundredths.
        /// </summary>
        private void UPLSTLZZ()
        {
            jw = LSTJAHR * 100;
            UPANTEIL();
            lstlzz = anteil1;
        }

        /// <summary>
        /// Keeps the raw zve in zvefaktor, sets incomes under 1 to zero, and dispatches to the
        /// class 1–4 tariff or the class 5–6 rule. With kztab 2, zve 40000 gives x 20000.
        /// </summary>
        private void UPMLST()
        {
            zvefaktor = zve;
            if (zve < 1)
            {
                zve = 0;
                x = 0;
            }
            else
            {
                x = System.Math.Floor(zve / kztab);

            }

            if (STKL < 5)
                UPTAB24();
            else
                MST56();
        }

        /// <summary>
        /// vsp1 is the pension part on income capped at bbgrv, vsp2 is 12% capped at 3000 in class
        /// 3 or 1900 otherwise; MVSP then computes the alternative vsp, which is replaced by vspn
        /// when vspn is greater.
        /// </summary>
        private void UPEVP()
        {

            if (KRV > 1)
            {
                vsp1 = 0;
            }
            else
            {
                // Capping changes zre4vp itself, so it is reset through MRE4ABZ before another
                // pass.
                if (zre4vp > bbgrv)
                    zre4vp = bbgrv;
                vsp1 = System.Math.Floor(zre4vp * rvsatzan * 100) / 100;
            }
            vsp2 = System.Math.Floor(0.12m * zre4vp * 100) / 100;
            if (STKL == 3)
                vhb = 3000;
            else
                vhb = 1900;

            if (vsp2 > vhb)
                vsp2 = vhb;

            vspn = System.Math.Ceiling(vsp1 + vsp2);
            MVSP();

            if (vspn > VSP)
                vsp = vspn;
        }

        private void MVSP()
        {
            // Caps zre4vp again at bbgkvpv, which is below bbgrv, after vsp1 has been computed.
            if (zre4vp > bbgkvpv)
                zre4vp = bbgkvpv;
            // PKV above 0 uses the premium PKPV times 12 in hundredths, none in class 6, and PKV 2
            // subtracts the share at kvsatzag plus pvsatzag; otherwise the employee rates from
            // MPARA apply.
            if (PKV > 0)
            {
                if (STKL == 6)
                {
                    vsp3 = 0;
                }
                else
                {
                    vsp3 = System.Math.Floor(PKPV * 12m) / 100;
                    if (PKV == 2)
                        vsp3 = System.Math.Floor((vsp3 - zre4vp * (kvsatzag + pvsatzag)) * 100) / 100;
                }
            }
            else
                vsp3 = System.Math.Floor(zre4vp * (kvsatzan + pvsatzan) * 100) / 100;

            vsp = System.Math.Ceiling(vsp3 + vsp1);
        }

        /// <summary>
        /// Classes 5 and 6: UP56 up to w2stkl5, then 42% up to w3stkl5 and 45% beyond; between
        /// w1stkl5 and w2stkl5 the smaller of UP56 on the full amount and UP56 at w1stkl5 plus 42%
        /// of the excess is used.
        /// </summary>
        private void MST56()
        {
            zzx = x;
            if (zzx > w2stkl5)
            {
                zx = w2stkl5;
                UP56();

                if (zzx > w3stkl5)
                {
                    // Example zzx 250000: UP56 at 33380 plus 188880 × 0.42 = 79329.6, then 27740 ×
                    // 0.45 = 12483, each sum floored.
                    st = System.Math.Floor(st + (w3stkl5 - w2stkl5) * 0.42m);
                    st = System.Math.Floor(st + (zzx - w3stkl5) * 0.45m);
                }
                else
                {
                    st = st + (zzx - w2stkl5) * 0.42m;
                    st = System.Math.Floor(st);
                }

            }
            else
            {
                zx = zzx;
                UP56();

                if (zzx > w1stkl5)
                {
                    vergl = st;
                    zx = w1stkl5;
                    UP56();
                    hoch = System.Math.Floor(st + (zzx - w1stkl5) * 0.42m);
                    if (hoch < vergl)
                        st = hoch;
                    else
                        st = vergl;
                }
            }
        }

        /// <summary>
        /// Doubles the gap between the tariff at 125% and at 75% of zx, with a minimum of 14% of
        /// zx; each UPTAB24 call overwrites st, hence st1 and st2. Example zx 10000: st1 132, st2
        /// 0, diff 264, mist 1400, so st 1400.
        /// </summary>
        private void UP56()
        {
            x = System.Math.Floor(zx * 1.25m * 100) / 100;
            UPTAB24();
            st1 = st;
            x = System.Math.Floor(zx * 0.75m * 100) / 100;
            UPTAB24();
            st2 = st;
            diff = (st1 - st2) * 2;
            mist = System.Math.Floor(zx * 0.14m);
            if (mist > diff)
                st = mist;
            else
                st = diff;
        }

        /// <summary>
        /// Surcharge of 5.5% of jbmg above solzfrei, limited to 11.9% of the excess. Example jbmg
        /// 20000, solzfrei 18130: 1100 versus 1870 × 0.119 = 222.53, so 222.53.
        /// </summary>
        private void MSOLZ()
        {
            // Doubles the threshold in class 3; MSOLZSTS and MVMT compare against this adjusted
            // value.
            solzfrei = solzfrei * kztab;
            if (jbmg > solzfrei)
            {
               solzj =System.Math.Floor(jbmg * 5.5M / 100 * 100) / 100;
                solzmin = System.Math.Floor((jbmg - solzfrei) * 0.119m * 100) / 100;
                if (solzmin < solzj)
                  solzj = solzmin;
                jw = solzj * 100;
                UPANTEIL();
                solzlzz = anteil1;
            }
            else
                solzlzz = 0;

            // bk is the period share of jbmg when R is above 0.
            if (R > 0)
            {
                jw = jbmg * 100;
                UPANTEIL();
                bk = anteil1;
            }
            else
                bk = 0;
        }

        /// <summary>
        /// Splits the annual jw into the period LZZ, reversing MRE4JL and flooring. Example LZZ 2,
        /// jw 1000000 gives 83333.
        /// </summary>
        private void UPANTEIL()
        {
            if (LZZ == 1)
                anteil1 = jw;
            else if (LZZ == 2)
            {
                anteil1 = jw / 12;
                anteil1 = System.Math.Floor(anteil1);
            }
            else if (LZZ == 3)
            {
                anteil1 = jw * 7 / 360;
                anteil1 = System.Math.Floor(anteil1);
            }
            else if (LZZ == 4)
            {
                anteil1 = jw / 360;
                anteil1 = System.Math.Floor(anteil1);
            }
        }

        /// <summary>
        /// lstoso is the tax without the payment, lstso the tax with SONSTB and VBS added to the
        /// annual figures; the increase is scaled by F and rounded down to whole units. The pass
        /// runs as annual by forcing lzz to 1, and zmvb to 12 when ZMVB is 0.
        /// </summary>
        private void MSONST()
        {
            lzz_temp = LZZ;
            lzz = 1;
            zmvb_temp = zmvb;
            if (ZMVB == 0)
                zmvb = 12;
            // With no payment and no MBV all one-off results are zero; lzz stays 1 until LST puts
            // it back.
            if (SONSTB == 0 && MBV == 0)
            {
                vkvsonst = 0;
                lstso = 0;
                sts = 0;
                solzs = 0;
                bks = 0;
                return;
            }
            MOSONST();
            // vkv before the payment is kept so the later difference gives the extra amount.
            UPVKV();
            vkvsonst = vkv;
            zre4j = System.Math.Floor(JRE4 + SONSTB) / 100;
            zvbezj = System.Math.Floor(JVBEZ + VBS) / 100;
            vbezbso = STERBE;
            MRE4SONST();
            MLSTJAHR();

            wvfrbm = (zve - gfb) * 100;
            if (wvfrbm < 0)
                wvfrbm = 0;

            UPVKV();
            vkvsonst = vkv - VKVSONST;
            lstso = st * 100;
            // Example lstso 500000, lstoso 420000, F 1: floor(800) × 100 = 80000.
            sts = System.Math.Floor((lstso - lstoso) * F / 100) * 100;

            STSMIN();
        }

        /// <summary>
        /// A negative sts is set to zero; when MBV is non-zero it first lowers the period tax,
        /// surcharge and bk, each clamped at zero. A non-negative sts gets its surcharge from
        /// MSOLZSTS.
        /// </summary>
        private void STSMIN()
        {
            if (STS < 0)
            {
                if (MBV != 0)
                {
                    lstlzz = lstlzz + sts;
                    if (lstlzz < 0)
                        lstlzz = 0m;
                    // The surcharge is lowered by 5.5% of the negative sts, floored.
                    solzlzz = System.Math.Floor(solzlzz + sts * 5.5m/100);
                    if (solzlzz < 0)
                        solzlzz = 0;
                    bk = bk + sts;
                    if (bk < 0)
                        bk = 0;
                }
                sts = 0;
                solzs = 0;
            }
            else
                MSOLZSTS();

            if (R > 0)
                bks = sts;
            else
                bks = 0;
        }

        /// <summary>
        /// Recomputes the tax on zve minus kfb only to test it against solzfrei; the surcharge
        /// itself is 5.5% of sts. This overwrites x and st.
        /// </summary>
        private void MSOLZSTS()
        {
            if (zkf > 0)
                solzszve = zve - kfb;
            else
                solzszve = zve;

            if (solzszve < 1m)
            {
                solzszve = 0m;
                x = 0m;
            }
            else
            {
                x = solzszve / kztab;
                x = System.Math.Floor(x);
            }

            if (stkl < 5)
                UPTAB24();
            else
                MST56();
            solzsbmg = st * f;
            solzsbmg = System.Math.Floor(solzsbmg);
            if (solzsbmg > solzfrei)
            {
                solzs = System.Math.Floor(sts * 5.5m/100);
            }
            else
                solzs = 0;
        }

        /// <summary>
        /// lst1 is the tax without VMT and VKAPA, lst3 the tax with them added normally, lst2 the
        /// tax with them taxed via a fifth; stv is the smaller increase, at least 0, scaled by F
        /// and floored to whole units.
        /// </summary>
        private void MVMT()
        {
            if (VKAPA < 0)
                vkapa = 0m;
            if (VMT + VKAPA > 0)
            {
                // lstso 0 means MSONST produced no tax for a one-off payment, so the base tax is
                // computed here.
                if (lstso == 0)
                {
                    MOSONST();
                    lst1 = lstoso;
                }
                else
                    lst1 = lstso;

                vbezbso = STERBE + VKAPA;
                zre4j = System.Math.Floor(JRE4 + SONSTB + VMT + VKAPA) / 100;
                zvbezj = System.Math.Floor(JVBEZ + VBS + VKAPA) / 100;
                // kennvmt 2 makes MRE4ABZ leave ENTSCH out of zre4vp.
                kennvmt = 2;
                MRE4SONST();
                MLSTJAHR();
                lst3 = st * 100;
                // MRE4ABZ resets zre4vp, capped in the previous pass, before JRE4ENT and SONSTENT
                // are subtracted.
                MRE4ABZ();
                zre4vp = zre4vp - JRE4ENT / 100 - SONSTENT / 100;
                kennvmt = 1;
                MLSTJAHR();
                lst2 = st * 100;
                stv = lst2 - lst1;
                lst3 = lst3 - lst1;
                if (lst3 < stv)
                    stv = lst3;

                if (stv < 0)
                    stv = 0;
                else
                {
                    stv = stv * F;
                    stv = System.Math.Floor(stv / 100) * 100;
                }
                // The surcharge test adds stv in whole units to jbmg.
                solzvbmg = stv / 100 + jbmg;
                if (solzvbmg > solzfrei)
                {
                    solzv = System.Math.Floor(stv * 5.5m/100);                   
                }
                else
                    solzv = 0;                

                if (R > 0)
                {
                    bkv = STV;
                }
                else
                    bkv = 0;
            }
            else
            {
                stv = 0;
                solzv = 0;
                bkv = 0;
            }
        }



        /// <summary>
        /// Annual tax without the one-off payment from JRE4, JVBEZ and the annual free amounts;
        /// sets vfrbs1, which MRE4SONST subtracts, and lstoso in hundredths.
        /// </summary>
        private void MOSONST()
        {
            zre4j = jre4 / 100;
            zvbezj = jvbez / 100;
            jlfreib = jfreib / 100;
            jlhinzu = jhinzu / 100;
            MRE4();
            MRE4ABZ();
            zre4vp -= jre4ent / 100;
            MZTABFB();
            vfrbs1 = (anp + fvb + fvbz) * 100;
            MLSTJAHR();
            wvfrbo = (zve - gfb) * 100;
            if (wvfrbo < 0)
                wvfrbo = 0;

            lstoso = st * 100;
        }

        /// <summary>
        /// Redoes the allowances with the payment included, using the variants that include
        /// vbezbso; vfrbs1 must already be set by MOSONST.
        /// </summary>
        private void MRE4SONST()
        {
            MRE4();
            fvb = fvbso;
            MRE4ABZ();
            zre4vp = zre4vp + mbv / 100 - JRE4ENT / 100 - SONSTENT / 100;
            fvbz = fvbzso;
            MZTABFB();
            vfrbs2 = (anp + fvb + fvbz) * 100 - vfrbs1;
        }

        /// <summary>
        /// Tariff on x: zero up to gfb, two quadratic zones, then linear zones at 42% and 45%; each
        /// result is floored and multiplied by kztab.
        /// </summary>
        private void UPTAB24()
        {
            // 2024

            if (x < gfb + 1)
            {
                st = 0m;
                return;
            }
            else if (x < 17006)
            {
                // Example x 12000: y 0.0396, rw 1436.550008, st floor(56.887...) = 56.
                y = (x - gfb) / 10000m;
                y = System.Math.Floor(y * 1000000m) / 1000000m;
                rw = y * 922.98m;
                rw = rw + 1400m;
                st = System.Math.Floor(rw * y);
                st = st * kztab;
            }
            else if (x < 66761)
            {
                // The second zone measures y from 17005 and adds 1025.38.
                y = (x - 17005) / 10000m;
                y = System.Math.Floor(y * 1000000m) / 1000000m;
                rw = y * 181.19m;
                rw = rw + 2397;
                rw = rw * y;
                st = System.Math.Floor(rw + 1025.38m);
                st = st * kztab;
            }

            else if (x < 277826)
            {
                // Example x 100000: 42000 − 10602.13 floors to 31397.
                st = System.Math.Floor(x * 0.42m - 10602.13m);
                st = st * kztab;
            }

            else
            {
                st = System.Math.Floor(x * 0.45m - 18936.88m);
                st = st * kztab;
            }

            return;
        }
    }
}
