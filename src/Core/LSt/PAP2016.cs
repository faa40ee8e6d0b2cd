/*
 * Computes an annual tariff amount st from period inputs given in cents, then derives per-period
 * shares, a 5.5 percent surcharge and the amounts for SONSTB and for VMT and VKAPA. LST(param)
 * copies every input into fields, and LST() runs a fixed sequence of routines. All routines share
 * state through fields: each reads values left by earlier ones and overwrites common fields such
 * as zre4j, zre4vp, zve, st and jw, so the order of calls matters. MSONST switches lzz to 1 and
 * zmvb to 12 for its annual passes, and LST restores both at the end.
 */
using System;

namespace KompaktRechner.Core.LSt
{
    public class PAP2016 : PAP
    {
        /// <summary>
        /// Copies each input into the field of the same name and then runs the calculation. Results
        /// are left in fields rather than returned.
        /// </summary>
        public override void LST(PAPEingabe param)
        {
            af = param.AF;
            ajahr = param.AJAHR;
            alter1 = param.ALTER1;
            entsch = param.ENTSCH;
            f = param.F;
            jfreib = param.JFREIB;
            jhinzu = param.JHINZU;
            jre4 = param.JRE4;
            jre4ent = param.JRE4ENT;
            jvbez = param.JVBEZ;
            krv = param.KRV;
            lzz = param.LZZ;
            lzzfreib = param.LZZFREIB;
            lzzhinzu = param.LZZHINZU;
            pkpv = param.PKPV;
            pkv = param.PKV;
            pvs = param.PVS;
            pvz = param.PVZ;
            r = param.R;
            re4 = param.RE4;
            sonstb = param.SONSTB;
            sonstent = param.SONSTENT;
            sterbe = param.STERBE;
            stkl = param.STKL;
            vbez = param.VBEZ;
            vbezm = param.VBEZM;
            vbezs = param.VBEZS;
            vbs = param.VBS;
            vjahr = param.VJAHR;
            vkapa = param.VKAPA;
            vmt = param.VMT;
            zkf = param.ZKF;
            zmvb = param.ZMVB;
            kvz = param.KVZ;

            LST();
        }

        public override void LST()
        {
            InternClear();
            MPARA();
            MRE4JL();
            // vbezbso and kennvmt must be zero for the regular pass. MRE4 adds vbezbso into the
            // so-allowances, and MRE4ABZ subtracts ENTSCH only when kennvmt is 2. MVMT sets both
            // later.
            vbezbso = 0.0M;
            kennvmt = 0;
            MRE4();
            MRE4ABZ();
            MBERECH();
            MSONST();
            MVMT();
            // Undoes the switch MSONST made, so the fields hold the caller's lzz and zmvb again
            // after the run.
            lzz = lzz_temp;
            zmvb = zmvb_temp;           
        }

        /// <summary>
        /// Builds five tables with 37 slots each, indexed 1 to 36 with slot 0 unused. Each table
        /// falls by a fixed step from index 2 to 16 and by half that step from 17 to 36. Example:
        /// tab2 runs 3000, 2880 and on to 3000 - 15*120 = 1200 at index 16, then by 60 down to 0 at
        /// index 36. tab4 is derived from tab1 and equals it at every index.
        /// </summary>
        protected override void ParameterVersorgungsfreibetrag()
        {
            tab1 = new decimal[37];
            tab2 = new decimal[37];
            tab3 = new decimal[37];
            tab4 = new decimal[37];
            tab5 = new decimal[37];

            tab1[1] = 0.4M;
            tab2[1] = 3000M;
            tab3[1] = 900M;
            tab4[1] = 0.4M;
            tab5[1] = 1900M;
            for (int x = 2; x < 17; x++) {
                tab1[x] = tab1[x - 1] - 0.016M;
                tab2[x] = tab2[x - 1] - 120M;
                tab3[x] = tab3[x - 1] - 36M;
                tab4[x] = tab1[x - 1] - 0.016M;
                tab5[x] = tab5[x - 1] - 76M;
            }
            
            for (int x = 17; x < 37; x++) {
                tab1[x] = tab1[x - 1] - 0.008M;
                tab2[x] = tab2[x - 1] - 60M;
                tab3[x] = tab3[x - 1] - 18M;
                tab4[x] = tab1[x - 1] - 0.008M;
                tab5[x] = tab5[x - 1] - 38M;
                tab1[24] = 0.096M;
                tab4[24] = 0.096M;
            }
        }

        private void MPARA()
        {
            // bbgrv, rvsatzan and tbsvorv are read only by UPEVP on its branch for KRV up to 1.
            if (krv < 2)
            {
                if (krv == 0)
                {
                    bbgrv = 74400M;
                }
                else
                {
                    bbgrv = 64800M;
                }
                rvsatzan = 0.0935M;
                tbsvorv = 0.64M;
            }

            bbgkvpv = 50850M;
            // kvz is a percentage. Example: kvz 1.1 gives 0.011 + 0.07 = 0.081.
            kvsatzan = kvz / 100M + 0.07M;
            kvsatzag = 0.07M;

            // pvs = 1 raises the employee rate and lowers the employer rate compared with the
            // other case. pvz = 1 adds 0.0025 to the employee rate only.
            if (pvs == 1)
            {
                pvsatzan = 0.01675M;
                pvsatzag = 0.00675M;
            }
            else
            {
                pvsatzan = 0.01175M;
                pvsatzag = 0.01175M;
            }
            if (pvz == 1)
            {
                pvsatzan = pvsatzan + 0.0025M;
            }

            // Zone bounds used by MST56 for classes 5 and 6.
            w1stkl5 = 10070M;
            w2stkl5 = 26832M;
            w3stkl5 = 203557M;

            // gfb is the upper bound of the zero zone in UPTAB16. MSOLZ multiplies solzfrei in
            // place by kztab, so it has to be set again on every run.
            gfb = 8652M;
            solzfrei = 972M;
        }

        /// <summary>
        /// Turns the period inputs in cents into annual euro amounts. LZZ 1 is already annual, 2
        /// multiplies by 12, 3 by 360/7 with the cents floored, and any other value multiplies by
        /// 360. Example: RE4 = 70000 with LZZ 3 gives floor(70000*360/7) = 3600000, so zre4j =
        /// 36000.00.
        /// </summary>
        private void MRE4JL()
        {
            if (LZZ == 1)
            {
                zre4j = RE4 / 100M;
                zvbezj = VBEZ / 100M;
                jlfreib = LZZFREIB / 100M;
                jlhinzu = LZZHINZU / 100M;
            }
            else
            {
                if (LZZ == 2)
                {
                    zre4j = RE4 * 12M / 100M;
                    zvbezj = VBEZ * 12M / 100M;
                    jlfreib = LZZFREIB * 12M / 100M;
                    jlhinzu = LZZHINZU * 12M / 100M;
                }
                else
                {
                    if (LZZ == 3)
                    {
                        zre4j = System.Math.Floor(RE4 * 360M / 7) / 100M;
                        zvbezj = System.Math.Floor(VBEZ * 360M / 7) / 100M;
                        jlfreib = System.Math.Floor(LZZFREIB * 360M / 7) / 100M;
                        jlhinzu = System.Math.Floor(LZZHINZU * 360M / 7) / 100M;
                    }
                    else
                    {
                        zre4j = RE4 * 360M / 100M;
                        zvbezj = VBEZ * 360M / 100M;
                        jlfreib = LZZFREIB * 360M / 100M;
                        jlhinzu = LZZHINZU * 360M / 100M;
                    }
                }
            }

            // When AF is 0, f is forced to 1 before it scales st.
            if (AF == 0)
            {
                f = 1;
            }
        }

        /// <summary>
        /// Computes the allowances for the vbez amounts from table row j. fvb is a share tab1[j] of
        /// the annual amount, capped by tab2[j] and by zvbezj. fvbz is the add-on tab3[j], capped
        /// by what remains after fvb. The so-variants repeat this with vbezbso included, for use by
        /// MRE4SONST.
        /// </summary>
        private void MRE4()
        {
            if (zvbezj == 0)
            {
                fvbz = 0M;
                fvb = 0M;
                fvbzso = 0M;
                fvbso = 0M;
            }
            else
            {
                // Before 2006 row 1 is used, from 2006 to 2039 the year minus 2004, and later row
                // 36. Example: VJAHR 2010 gives j = 6.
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

                // For LZZ 1 only ZMVB months count, so both caps are prorated by ZMVB/12, and fvbz
                // is rounded up.
                if (LZZ == 1)
                {
                    vbezb = VBEZM * ZMVB + VBEZS;
                    hfvb = tab2[j] / 12.0M * ZMVB;
                    fvbz = System.Math.Ceiling(tab3[j] / 12M * ZMVB);
                }
                else
                {
                    vbezb = VBEZM * 12M + VBEZS;
                    hfvb = tab2[j];
                    fvbz = tab3[j];
                }

                // vbezb is in cents, so dividing by 100 gives euros. Example: j = 6 gives tab1
                // 0.32 and tab2 2400; VBEZM 150000 over 12 months gives ceil(1800000*0.32/100) =
                // 5760, capped to 2400.
                fvb = System.Math.Ceiling(vbezb * tab1[j] / 100M);
                if (fvb > hfvb)
                {
                    fvb = hfvb;
                }
                if (fvb > zvbezj)
                {
                    fvb = zvbezj;
                }
                fvbso = System.Math.Ceiling(fvb + vbezbso * tab1[j] / 100M);
                if (fvbso > tab2[j])
                {
                    fvbso = tab2[j];
                }
                // hfvbzso is what remains of the regular plus vbezbso amount after fvbso, and the
                // so add-on may not exceed it.
                hfvbzso = (vbezb + vbezbso) / 100M - fvbso;
                fvbzso = System.Math.Ceiling(fvbz + vbezbso / 100M);
                if (fvbzso > hfvbzso)
                {
                    fvbzso = System.Math.Ceiling(hfvbzso);
                }
                if (fvbzso > tab3[j])
                {
                    fvbzso = tab3[j];
                }
                hfvbz = vbezb / 100M - fvb;
                if (fvbz > hfvbz)
                {
                    fvbz = System.Math.Ceiling(hfvbz);
                }
            }

            // Runs in both branches, because the alte allowance depends on ALTER1 and the wage,
            // not on zvbezj.
            MRE4ALTE();
        }

        /// <summary>
        /// The allowance is ceil(tab4[k] times the wage without zvbezj), capped by tab5[k].
        /// Example: AJAHR 2010 gives k = 6, with tab4 0.32 and tab5 1520. A bmg of 10000 gives
        /// 3200, capped to 1520.
        /// </summary>
        private void MRE4ALTE()
        {
            if (ALTER1 == 0)
            {
                alte = 0M;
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
                alte = System.Math.Ceiling(bmg * tab4[k]);
                hbalte = tab5[k];
                if (alte > hbalte)
                {
                    alte = hbalte;
                }
            }
        }

        /// <summary>
        /// Derives zre4, floored at 0, and zvbez net of FVB, also floored at 0. It resets zre4vp to
        /// zre4j because UPEVP and MVSP cap zre4vp in place. ENTSCH is subtracted only on the MVMT
        /// pass that sets kennvmt to 2.
        /// </summary>
        private void MRE4ABZ()
        {
            zre4 = zre4j - FVB - ALTE - jlfreib + jlhinzu;
            if (zre4 < 0)
            {
                zre4 = 0M;
            }
            zre4vp = zre4j;
            if (kennvmt == 2)
            {
                zre4vp = zre4vp - ENTSCH / 100M;
            }
            zvbez = zvbezj - FVB;
            if (zvbez < 0)
            {
                zvbez = 0M;
            }
        }

        /// <summary>
        /// Regular pass: deductions, annual st, then per-period shares. When zkf &gt; 0, a second
        /// run with kfb added to ztabfb yields jbmg for MSOLZ. MRE4ABZ is rerun first so that
        /// zre4vp starts again from the uncapped zre4j.
        /// </summary>
        private void MBERECH()
        {
            MZTABFB();
            vfrb = (anp + fvb + fvbz) * 100M;
            MLSTJAHR();
            wvfrb = (zve - gfb) * 100M;
            if (wvfrb < 0)
                wvfrb = 0M;
            // Applies f to st and floors the result to whole euros.
            lstjahr = System.Math.Floor(st * f);
            UPLSTLZZ();
            UPVKVLZZ();            
            if (zkf > 0)
            {
                ztabfb = ztabfb + kfb;
                MRE4ABZ();
                MLSTJAHR();
                jbmg = System.Math.Floor(st * f);
            }
            else
            {
                jbmg = lstjahr;
            }
            MSOLZ();
        }

        /// <summary>
        /// Sums efa, anp, sap and fvbz into ztabfb. anp takes up to 102 from zvbez beyond fvbz,
        /// plus up to 1000 from the wage beyond zvbez, each rounded up. Example: zre4 30000, zvbez
        /// 50 and fvbz 0 give 50, then 50 + 1000 = 1050.
        /// </summary>
        private void MZTABFB()
        {
            anp = 0M;
            if (zvbez >= 0 && zvbez < fvbz)
            {
                fvbz = zvbez;
            }
            // Classes 6 and above get neither fvbz nor fvbzso.
            if (stkl < 6)
            {
                if (zvbez > 0)
                {
                    if (zvbez - FVBZ < 102M)
                    {
                        anp = System.Math.Ceiling(zvbez - FVBZ);
                    }
                    else
                    {
                        anp = 102M;
                    }
                }
            }
            else
            {
                fvbz = 0M;
                fvbzso = 0M;
            }

            if (stkl < 6 && zre4 > zvbez)
            {
                if (zre4 - zvbez < 1000M)
                {
                    anp = System.Math.Ceiling(anp + zre4 - zvbez);
                }
                else
                {
                    anp = anp + 1000M;
                }
            }
            // kztab is 2 only for class 3. UPMLST halves the base by it and UPTAB16 multiplies st
            // back by it.
            kztab = 1;
            switch (stkl)
            {
                case 1:
                    sap = 36M;
                    kfb = zkf * 7248M;
                    break;
                case 2:
                    efa = 1908M;
                    sap = 36M;
                    kfb = zkf * 7248M;
                    break;
                case 3:
                    kztab = 2;
                    sap = 36M;
                    kfb = zkf * 7248M;
                    break;
                case 4:
                    sap = 36M;
                    kfb = zkf * 3624M;
                    break;
                case 5:
                    sap = 36M;
                    kfb = 0M;
                    break;
                case 6:
                    kfb = 0M;
                    break;
            }
            ztabfb = efa + anp + sap + fvbz;
        }

        /// <summary>
        /// Sets zve and st. With kennvmt 1, zre4 already contains VMT and VKAPA, so they are first
        /// removed from zve and then added back at one fifth. The result is stovmt + 5 times the
        /// difference. Example: 1000 without them and 1300 with the fifth give 1000 + 300*5 = 2500.
        /// If zve turns negative, the whole sum divided by five is taxed instead and the result is
        /// multiplied by five.
        /// </summary>
        private void MLSTJAHR()
        {
            UPEVP();
            if (kennvmt != 1)
            {
                zve = zre4 - ztabfb - vsp;
                UPMLST();
            }
            else
            {
                zve = zre4 - ztabfb - vsp - vmt / 100M - VKAPA / 100M;
                if (zve < 0)
                {
                    zve = (zve + (vmt / 100M) + VKAPA / 100M) / 5M;
                    zve = System.Math.Floor(zve * 100M) / 100M;
                    UPMLST();
                    st = st * 5M;
                }
                else
                {
                    UPMLST();
                    stovmt = st;
                    zve = zve + (VMT + VKAPA) / 500M;
                    zve = System.Math.Floor(zve * 100M) / 100M;                    
                    UPMLST();
                    st = (st - stovmt) * 5M + stovmt;
                }
            }
        }

        /// <summary>
        /// Converts the annual vkv in cents into the period share vkvlzz.
        /// </summary>
        private void UPVKVLZZ()
        {
            UPVKV();
            jw = vkv;
            UPANTEIL();
            vkvlzz = anteil1;
        }

        private void UPVKV()
        {
            // For PKV > 0, vkv is the larger of vsp2 and vsp3, converted to cents; otherwise it is
            // 0.
            if (PKV > 0)
            {
                if (vsp2 > vsp3)
                {
                    vkv = vsp2 * 100M;
                }
                else
                {
                    vkv = vsp3 * 100M;
                }
            }
            else
            {
                vkv = 0M;
            }
        }

        private void UPLSTLZZ()
        {
            jw = LSTJAHR * 100M;
            UPANTEIL();
            lstlzz = anteil1;
        }

        /// <summary>
        /// Bases below 1 euro count as zero. Otherwise x is zve divided by kztab and floored.
        /// Classes below 5 use the tariff directly, and 5 and 6 go through MST56.
        /// </summary>
        private void UPMLST()
        {
            zvefaktor = zve;
            if (zve < 1)
            {
                zve = 0M;
                x = 0M;
            }
            else
            {
                x = System.Math.Floor(zve / kztab);
            }
            if (STKL < 5)
            {
                UPTAB16();
            }
            else
            {                
                MST56();
            }
        }

        /// <summary>
        /// vsp1 is tbsvorv times the base capped at bbgrv, then times rvsatzan, with each step
        /// floored to cents. vsp2 is 12 percent, capped at 3000 for class 3 and at 1900 otherwise.
        /// Example: a base of 30000 gives 1795.20 and 1900, so vspn = 3696. MVSP sets vsp from the
        /// other rule, and the larger value is kept.
        /// </summary>
        private void UPEVP()
        {
            if (KRV > 1)
            {
                vsp1 = 0M;
            }
            else
            {
                if (zre4vp > bbgrv)
                {
                    zre4vp = bbgrv;
                }
                vsp1 = System.Math.Floor(tbsvorv * zre4vp * 100) / 100;
                vsp1 = System.Math.Floor(rvsatzan * vsp1 * 100) / 100;
            }
            vsp2 = System.Math.Floor(0.12M * zre4vp * 100) / 100;
            if (STKL == 3)
            { 
                vhb = 3000M; 
            }
            else
            {
                vhb = 1900M;
            }
            if (vsp2 > vhb)
            {
                vsp2 = vhb;
            }
            vspn = System.Math.Ceiling(vsp1 + vsp2);
            // MVSP must run after vsp1 is computed, since it caps zre4vp further at bbgkvpv in
            // place.
            MVSP();
            if (vspn > VSP)
            {
                vsp = vspn;
            }
        }

        private void MVSP()
        {
            if (zre4vp > bbgkvpv)
            {
                zre4vp = bbgkvpv;
            }
            // For PKV > 0, vsp3 is PKPV times 12, converted from cents. With PKV 2, the employer
            // rates on the base are subtracted. For PKV 0, vsp3 is the employee rates times the
            // capped base.
            if (PKV > 0)
            {
                if (STKL == 6)
                {
                    vsp3 = 0M;
                }
                else
                {
                    vsp3 = System.Math.Floor(PKPV * 12M) / 100M;
                    if (PKV == 2)
                    {
                        vsp3 = System.Math.Floor((vsp3 - zre4vp * (kvsatzag + pvsatzag)) * 100) / 100;
                    }
                }
            }
            else
            {
                vsp3 = System.Math.Floor(zre4vp * (kvsatzan + pvsatzan) * 100) / 100;
            }
            vsp = System.Math.Ceiling(vsp3 + vsp1);
        }

        /// <summary>
        /// Up to w1stkl5, UP56 gives the result. Between w1stkl5 and w2stkl5, the result is the
        /// lesser of UP56 on the full amount and UP56 at w1stkl5 plus 42 percent of the excess.
        /// Above w2stkl5, it is UP56 at w2stkl5 plus 42 percent up to w3stkl5 and 45 percent
        /// beyond.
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
                    st = System.Math.Floor(st + (w3stkl5 - w2stkl5) * 0.42M);
                    st = System.Math.Floor(st + (zzx - w3stkl5) * 0.45M);
                    
                }
                else
                {
                    st = st + (zzx - w2stkl5) * 0.42M;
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
                    hoch = System.Math.Floor(st + (zzx - w1stkl5) * 0.42M);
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
        /// Takes twice the tariff difference between 125 and 75 percent of zx, with at least 14
        /// percent of zx. kztab is 1 for classes 5 and 6, so UPTAB16 leaves st unscaled here.
        /// </summary>
        private void UP56()
        {
            x = System.Math.Floor(zx * 1.25M * 100) / 100;
            UPTAB16();
            st1 = st;
            x = System.Math.Floor(zx * 0.75M * 100) / 100;
            UPTAB16();
            st2 = st;
            diff = (st1 - st2) * 2;
            mist = System.Math.Floor(zx * 0.14M);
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
        /// The surcharge is 5.5 percent of jbmg, floored to cents, but no more than 20 percent of
        /// the excess over solzfrei. Example: solzfrei 972 and jbmg 1000 give 55.00 against 5.60,
        /// so 5.60.
        /// </summary>
        private void MSOLZ()
        {
            solzfrei = solzfrei * kztab;
            if (jbmg > solzfrei)
            {
                solzj = jbmg * 5.5M / 100M;
                solzj = System.Math.Floor(solzj * 100M) / 100M;
                solzmin = (jbmg - solzfrei) * 20M / 100M;
                if (solzmin < solzj)
                {
                    solzj = solzmin;
                }
                jw = solzj * 100M;
                UPANTEIL();
                solzlzz = anteil1;
            }
            else
            {
                solzlzz = 0M;
            }
            if (R > 0)
            {
                jw = jbmg * 100M;
                UPANTEIL();
                bk = anteil1;
            }
            else
            {
                bk = 0M;
            }
        }

        /// <summary>
        /// Converts annual cents jw into the period share anteil1: unchanged for LZZ 1, divided by
        /// 12 for 2, times 7/360 for 3, divided by 360 for 4, then floored. Example: jw 120005 with
        /// LZZ 2 gives 10000.
        /// </summary>
        private void UPANTEIL()
        {
            if (LZZ == 1)
            {
                anteil1 = jw;
            }
            else
            {
                if (LZZ == 2)
                {
                    anteil1 = jw / 12M;
                    anteil1 = System.Math.Floor(anteil1);
                }
                else
                {
                    if (LZZ == 3)
                    {
                        anteil1 = jw * 7M / 360M;
                        anteil1 = System.Math.Floor(anteil1);
                    }
                    else
                    {
                        if (LZZ == 4)
                        {
                            anteil1 = jw / 360M;
                            anteil1 = System.Math.Floor(anteil1);
                        }
                    }
                }
            }
        }

        private void MSONST()
        {
            lzz_temp = LZZ;
            lzz = 1;
            zmvb_temp = zmvb;
            // MRE4 prorates its caps by ZMVB while lzz is 1, so a ZMVB of 0 would make them zero;
            // 12 is used instead.
            if (ZMVB == 0)
            {
                zmvb = 12;
            }
            if (SONSTB == 0)
            {
                vkvsonst = 0M;
                lstso = 0M;
                sts = 0M;
                solzs = 0M;
                bks = 0M;
            }
            else
            {
                MOSONST();
                UPVKV();
                vkvsonst = vkv;
                // Annual amounts including SONSTB, built after MOSONST has stored lstoso for the
                // amounts without it.
                zre4j = System.Math.Floor(JRE4 + SONSTB) / 100M;
                zvbezj = System.Math.Floor(JVBEZ + VBS) / 100M;
                vbezbso = STERBE;
                MRE4SONST();
                MLSTJAHR();
                wvfrbm = (zve - gfb) * 100M;
                if (wvfrbm < 0)
                {
                    wvfrbm = 0M;
                }                
                UPVKV();
                vkvsonst = vkv - VKVSONST;
                lstso = st * 100M;
                // The difference in cents is times F, rounded down to whole euros. Example: 500000
                // - 420000 with F 1 gives 80000.
                sts = System.Math.Floor((lstso - lstoso) * F / 100) * 100;
                if (STS < 0)
                {
                    sts = 0M;
                }
                solzs = System.Math.Floor(STS * 5.5M / 100);
                if (R > 0)
                {
                    bks = STS;
                }
                else
                {
                    bks = 0M;
                }
            }
        }

        /// <summary>
        /// Applies the fifth rule to VMT and VKAPA. lst1 is the amount without them, taken from
        /// lstso or from MOSONST. lst3 taxes everything normally with kennvmt 2, and lst2 uses
        /// kennvmt 1. stv is the smaller excess over lst1, set to 0 when negative, otherwise times
        /// F and floored to whole euros.
        /// </summary>
        private void MVMT()
        {
            if (VKAPA < 0)
            {
                vkapa = 0M;
            }
            if (VMT + VKAPA > 0)
            {
                if (lstso == 0)
                {
                    MOSONST();
                    lst1 = lstoso;
                }
                else
                {
                    lst1 = lstso;
                }
                vbezbso = STERBE + VKAPA;
                zre4j = System.Math.Floor(JRE4 + SONSTB + VMT + VKAPA) / 100M;
                zvbezj = System.Math.Floor(JVBEZ + VBS + VKAPA) / 100M;
                kennvmt = 2;
                MRE4SONST();
                MLSTJAHR();
                lst3 = st * 100M;
                // MRE4ABZ is rerun because the previous MLSTJAHR capped zre4vp in place.
                MRE4ABZ();
                zre4vp = zre4vp - JRE4ENT / 100M - SONSTENT / 100M;
                kennvmt = 1;
                MLSTJAHR();
                lst2 = st * 100M;
                stv = lst2 - lst1;
                lst3 = lst3 - lst1;
                if (lst3 < STV)
                {
                    stv = lst3;
                }
                if (STV < 0)
                {
                    stv = 0;
                }
                else
                {
                    stv = STV * F;
                    stv = System.Math.Floor(STV / 100M) * 100M;
                }
                solzv = System.Math.Floor(STV * 5.5M / 100);
                if (R > 0)
                {
                    bkv = STV;
                }
                else
                {
                    bkv = 0M;
                }
            }
            else
            {
                stv = 0M;
                solzv = 0M;
                bkv = 0M;
            }
        }

        /// <summary>
        /// Computes lstoso, in cents, from the year totals without SONSTB. vfrbs1 keeps its
        /// allowances so that MRE4SONST can report only the added part.
        /// </summary>
        private void MOSONST()
        {
            zre4j = jre4 / 100M;
            zvbezj = jvbez / 100M;
            jlfreib = jfreib / 100M;
            jlhinzu = jhinzu / 100M;
            MRE4();
            MRE4ABZ();
            zre4vp = zre4vp - jre4ent / 100M;
            MZTABFB();
            vfrbs1 = (anp + fvb + fvbz) * 100M;
            MLSTJAHR();
            wvfrbo = (zve - gfb) * 100M;
            if (wvfrbo < 0)
            {
                wvfrbo = 0M;
            }                        
            lstoso = st * 100M;
        }

        /// <summary>
        /// MRE4 fills the so-allowances, which replace fvb before MRE4ABZ and fvbz before MZTABFB
        /// use them.
        /// </summary>
        private void MRE4SONST()
        {
            MRE4();
            fvb = fvbso;
            MRE4ABZ();
            zre4vp = zre4vp - JRE4ENT / 100M - SONSTENT / 100M;
            fvbz = fvbzso;
            MZTABFB();
            vfrbs2 = (anp + fvb + fvbz) * 100 - vfrbs1;
        }

        /// <summary>
        /// Applies the tariff to x in euros, flooring the result to euros: zero up to gfb, two
        /// quadratic zones in y, then 42 and 45 percent lines. Example: x 10000 gives y 0.1348 and
        /// rw 1533.94, so st = floor(206.77) = 206.
        /// </summary>
        private void UPTAB16()
        {
            if (x < gfb + 1)
            {
                st = 0M;
            }
            else if (x < 13670)
            {
                y = (x - gfb) / 10000M;
                y = System.Math.Floor(y * 1000000M) / 1000000M;
                rw = y * 993.62M;
                rw = rw + 1400;
                st = System.Math.Floor(rw * y);
            }
            else if (x < 53666)
            {
                y = (x - 13669) / 10000M;
                y = System.Math.Floor(y * 1000000M) / 1000000M;
                rw = y * 225.40M;
                rw = rw + 2397;
                rw = rw * y;
                st = System.Math.Floor(rw + 952.48M);
                
            }
            else if (x < 254447M)
            {
                st = System.Math.Floor(x * 0.42M - 8394.14M);
            }
            else
            {
                st = System.Math.Floor(x * 0.45M - 16027.52M);
            }
            // For class 3, x was halved in UPMLST, so doubling here gives the split-base result.
            st = st * kztab;
        }
    }
}
