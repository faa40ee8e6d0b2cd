/*
 * Computes a progressive yearly tax from period income amounts and spreads the results back over
 * the period given by LZZ. LST copies the inputs into fields, then MPARA sets rates and limits,
 * MRE4JL turns period amounts into yearly ones, MRE4 and MRE4ALTE derive allowances from
 * year-indexed tables, MRE4ABZ and MZTABFB reduce the income, and MBERECH taxes it through
 * MLSTJAHR, UPEVP and UPMLST. MSONST and MVMT repeat the same chain with the SONSTB and VMT/VKAPA
 * amounts added and keep the differences. All steps share state through fields, so each routine
 * reads what the one before left behind, and the call order in LST matters.
 */
using System;

namespace KompaktRechner.Core.LSt
{
	public class PAP2017 : PAP
    {
        #region LST

        /// <summary>
        /// Copies the listed inputs from param into the matching fields and then runs the
        /// parameterless LST, so a reused instance takes these inputs from the new param.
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
            // MPARA also resets solzfrei to 972 on every call, which matters because MSOLZ
            // multiplies it in place.
            MPARA();
            MRE4JL();
            // vbezbso and kennvmt are reset before MRE4 and MRE4ABZ read them, because MSONST and
            // MVMT give them other values later in the same run.
            vbezbso = 0;
            kennvmt = 0;
            MRE4();
            MRE4ABZ();
            MBERECH();
            MSONST();
            MVMT();
            // MSONST saved the caller's lzz and zmvb in lzz_temp and zmvb_temp before forcing lzz
            // to 1; these two lines put the caller's values back.
            lzz = lzz_temp;
            zmvb = zmvb_temp;
        }
        
        #endregion LST

        #region Steuerparameter

        /// <summary>
        /// Builds five tables indexed 1 to 36, with index 0 unused. Index 1 holds the starting
        /// values, indices 2–16 step down by a fixed amount and 17–36 by half that step, so every
        /// table reaches 0 at index 36. Example: tab2 falls 3000 → 1200 at 16 → 0 at 36, tab3 900 →
        /// 360 → 0, and tab5 1900 → 760 → 0.
        /// </summary>
        protected override void ParameterVersorgungsfreibetrag()
        {
            tab1 = new decimal[37];
            tab2 = new decimal[37];
            tab3 = new decimal[37];
            tab4 = new decimal[37];
            tab5 = new decimal[37];

            tab1[1] = 0.4m;
            tab2[1] = 3000;
            tab3[1] = 900;

            tab4[1] = 0.4m;
            tab5[1] = 1900;

            for (int T = 2; T <= 16; T++)
            {
                tab1[T] = tab1[(T - 1)] - 0.016m;
                tab2[T] = tab2[(T - 1)] - 120;
                tab3[T] = tab3[(T - 1)] - 36;

                // Each tab4 entry is built from the previous tab1 entry with the same step, so it
                // equals tab1 at the same index.
                tab4[T] = tab1[(T - 1)] - 0.016m;
                tab5[T] = tab5[(T - 1)] - 76;
            }

            for (int T = 17; T <= 36; T++)
            {
                tab1[T] = tab1[(T - 1)] - 0.008m;
                tab2[T] = tab2[(T - 1)] - 60;
                tab3[T] = tab3[(T - 1)] - 18;
                tab4[T] = tab1[(T - 1)] - 0.008m;
                tab5[T] = tab5[(T - 1)] - 38;
                // Index 24 is set on every pass of the loop; the value equals what the steps give
                // there (0.16 − 8 × 0.008 = 0.096).
                tab1[24] = 0.096m;
                tab4[24] = 0.096m;
            }
        }


        /// <summary>
        /// Sets the rates and ceilings the later steps read. bbgrv, rvsatzan and tbsvorv are
        /// assigned only when krv is below 2; UPEVP reads them only in its branch for KRV of 1 or
        /// less.
        /// </summary>
        private void MPARA()
        {
            if (krv < 2)
            {
                if (krv == 0)
                {
                    bbgrv = 76200;
                }
                else
                {
                    bbgrv = 68400;
                }

                rvsatzan = 0.0935m;
                tbsvorv = 0.68m;
            }

            bbgkvpv = 52200;
            // kvz is a percentage, so kvz 1.1 gives kvsatzan 0.011 + 0.07 = 0.081.
            kvsatzan = (kvz / 100) + 0.07m;
            kvsatzag = 0.07m;

            // With pvs 1 the combined 0.0255 is split 0.01775/0.00775 instead of 0.01275 each; pvz
            // 1 then adds 0.0025 to pvsatzan only.
            if (pvs == 1)
            {
                pvsatzan = 0.01775m;
                pvsatzag = 0.00775m;
            }
            else
            {
                pvsatzan = 0.01275m;
                pvsatzag = 0.01275m;
            }

            if (pvz == 1)
            {
                pvsatzan = pvsatzan + 0.0025m;
            }

            w1stkl5 = 10240;
            w2stkl5 = 27029;
            w3stkl5 = 205043;
            gfb = 8820;
            solzfrei = 972;
        }

        /// <summary>
        /// Turns period amounts into yearly values with two decimals. LZZ 1 only divides by 100, 2
        /// multiplies by 12, 3 by 360/7 (floored before dividing), and any other code by 360.
        /// Example: RE4 70000 with LZZ 3 gives floor(70000 × 360 / 7) = 3600000, so zre4j is
        /// 36000.00.
        /// </summary>
        private void MRE4JL()
        {
            if (LZZ == 1)
            {
                zre4j = (RE4 / 100);
                zvbezj = (VBEZ / 100); // PV055 VBEZ/100
                jlfreib = (LZZFREIB / 100); // PV068 LZZFREIB/100
                jlhinzu = (LZZHINZU / 100); // PV068 LZZHINZU/100
            }
            else
            if (LZZ == 2)
            {
                zre4j = (RE4 * 12) / 100;
                zvbezj = (VBEZ * 12) / 100;
                jlfreib = (LZZFREIB * 12) / 100;
                jlhinzu = (LZZHINZU * 12) / 100;
            }
            else
            if (LZZ == 3)
            {
                zre4j = (Math.Floor(RE4 * 360 / 7)) / 100;
                zvbezj = (Math.Floor(VBEZ * 360 / 7)) / 100; // PV055 VBEZ/100
                jlfreib = (Math.Floor(LZZFREIB * 360 / 7)) / 100; // PV068 LZZFREIB/100 
                jlhinzu = (Math.Floor(LZZHINZU * 360 / 7)) / 100; // PV068 LZZHINZU /100
            }
            else
            {
                zre4j = (RE4 * 360) / 100;
                zvbezj = (VBEZ * 360) / 100;
                jlfreib = (LZZFREIB * 360) / 100;
                jlhinzu = (LZZHINZU * 360) / 100;
            }

            if (AF == 0)
                f = 1;
        }

        /// <summary>
        /// Derives the allowances tied to zvbezj from the tables at index j. fvb is the share
        /// tab1[j] of the yearly base vbezb, capped at tab2[j] and at zvbezj; fvbz is tab3[j],
        /// capped at what remains of vbezb/100 after fvb, rounded up. The ...so variants repeat
        /// this with vbezbso added. Example: j 12 gives 0.224, 1680 and 504, so a vbezb of 2400000
        /// yields ceil(5376), capped to 1680.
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
                // VJAHR from 2006 to 2039 maps to indices 2–35, earlier years map to 1, and 2040
                // onward maps to 36, where all tables are 0.
                if (VJAHR < 2006)
                    j = 1;
                else
                    if (VJAHR < 2040)
                    j = VJAHR - 2004;
                else
                    j = 36;

                // With LZZ 1 the base is ZMVB months of VBEZM plus VBEZS, and the caps shrink to
                // ZMVB twelfths; other codes assume twelve months.
                if (LZZ == 1)
                {
                    vbezb = VBEZM * ZMVB + VBEZS;
                    hfvb = tab2[j] / 12 * ZMVB;
                    fvbz = Math.Ceiling(tab3[j] / 12 * ZMVB);
                }
                else
                {
                    vbezb = VBEZM * 12 + VBEZS;
                    hfvb = tab2[j];
                    fvbz = tab3[j];
                }

                fvb = Math.Ceiling((vbezb * (tab1[j])) / 100);

                if (fvb > hfvb)
                    fvb = hfvb;

                if (fvb > zvbezj)
                    fvb = zvbezj;

                fvbso = Math.Ceiling((fvb + vbezbso * (tab1[j]) / 100));

                if (fvbso > tab2[j])
                    fvbso = tab2[j];

                hfvbzso = (vbezb + vbezbso) / 100 - fvbso;
                fvbzso = Math.Ceiling(fvbz + vbezbso / 100);

                if (fvbzso > hfvbzso)
                    fvbzso = Math.Ceiling(hfvbzso);

                if (fvbzso > tab3[j])
                    fvbzso = tab3[j];

                hfvbz = vbezb / 100 - fvb;

                if (fvbz > hfvbz)
                    fvbz = Math.Ceiling(hfvbz);
            }

            MRE4ALTE();
        }

        /// <summary>
        /// alte = ceil((zre4j − zvbezj) × tab4[k]) capped at tab5[k], where k comes from AJAHR the
        /// same way j comes from VJAHR; ALTER1 0 gives 0 at once. Example: k 12 gives tab4 0.224
        /// and tab5 1900 − 11 × 76 = 1064.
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
            else
                if (AJAHR < 2040)
                k = AJAHR - 2004;
            else
                k = 36;

            bmg = zre4j - zvbezj;
            alte = Math.Ceiling(bmg * tab4[k]);
            hbalte = tab5[k];

            if (alte > hbalte)
                alte = hbalte;
        }

        /// <summary>
        /// Rebuilds zre4, zre4vp and zvbez from zre4j, so calling it again undoes the in-place
        /// capping that UPEVP and MVSP apply to zre4vp. Both zre4 and zvbez are floored at 0.
        /// zre4vp loses ENTSCH/100 only when kennvmt is 2, as in the full-amount pass in MVMT.
        /// </summary>
        private void MRE4ABZ()
        {
            zre4 = zre4j - FVB - ALTE - jlfreib + jlhinzu;

            if (zre4 < 0)
                zre4 = 0;

            zre4vp = zre4j;

            if (kennvmt == 2)
                zre4vp = zre4vp - ENTSCH / 100;

            zvbez = zvbezj - FVB;

            if (zvbez < 0)
                zvbez = 0;
        }

        /// <summary>
        /// Taxes the regular yearly income. MZTABFB fixes the deductions, MLSTJAHR yields st, and
        /// UPLSTLZZ and UPVKVLZZ turn yearly values into period shares. When zkf &gt; 0, a second
        /// pass adds kfb to ztabfb, and its tax jbmg, rather than lstjahr, feeds MSOLZ.
        /// </summary>
        private void MBERECH()
        {
            MZTABFB();
            vfrb = (anp + fvb + fvbz) * 100;
            MLSTJAHR();
            wvfrb = (zve - gfb) * 100;

            if (wvfrb < 0)
                wvfrb = 0;

            lstjahr = Math.Floor((st * f));
            UPLSTLZZ();
            UPVKVLZZ();

            if (zkf > 0)
            {
                ztabfb = (ztabfb + kfb);
                // MRE4ABZ runs before the second MLSTJAHR so that zre4vp starts again from zre4j
                // rather than from the value capped in place during the first pass.
                MRE4ABZ();
                MLSTJAHR();
                jbmg = Math.Floor((st * f));
            }
            else
            {
                jbmg = lstjahr;
            }

            MSOLZ();
        }

        /// <summary>
        /// anp has two parts, each rounded up: zvbez beyond FVBZ up to 102, and zre4 beyond zvbez
        /// up to 1000. stkl 6 or above gets neither part and has fvbz and fvbzso zeroed. kztab
        /// becomes 2 only for stkl 3. Only stkl 2 assigns efa, and stkl 6 leaves sap unassigned
        /// here. Example: zre4 800 and zvbez 0 give anp 800, while zre4 5000 gives 1000.
        /// </summary>
        private void MZTABFB()
        {
            anp = 0;

            // fvbz never exceeds zvbez; the outer test only skips a negative zvbez, which MRE4ABZ
            // already floors to 0.
            if (zvbez >= 0)
                if (zvbez < fvbz)
                fvbz = zvbez;

            if (stkl < 6)
            {
                if (zvbez > 0)
                {
                    if ((zvbez - FVBZ) < 102)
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

            if (stkl < 6)
                if (zre4 > zvbez)
                {
                    if ((zre4 - zvbez) < 1000)
                    {
                        anp = Math.Ceiling(anp + zre4 - zvbez);
                    }
                    else
                    {
                        anp = anp + 1000;
                    }
                }

            kztab = 1;

            switch (stkl)
            {
                case 1:
                    sap = 36;
                    kfb = zkf * 7356;
                    break;
                case 2:
                    efa = 1908;
                    sap = 36;
                    kfb = zkf * 7356;
                    break;
                case 3:
                    kztab = 2;
                    sap = 36;
                    kfb = zkf * 7356;
                    break;
                case 4:
                    sap = 36;
                    kfb = zkf * 3678;
                    break;
                case 5:
                    sap = 36;
                    kfb = 0;
                    break;
                case 6:
                    kfb = 0;
                    break;
            }

            ztabfb = (efa + anp + sap + fvbz);
        }

        /// <summary>
        /// Sets vsp through UPEVP, then taxes zve = zre4 − ztabfb − vsp. With kennvmt 1, vmt and
        /// VKAPA are taxed a fifth at a time: st is the tax on the base plus five times the extra
        /// tax caused by adding one fifth. Example: 1000 on the base and 1300 with the fifth added
        /// give (1300 − 1000) × 5 + 1000 = 2500.
        /// </summary>
        private void MLSTJAHR()
        {
            UPEVP();

            if (kennvmt != 1)
            {
                zve = (zre4 - ztabfb - vsp);
                UPMLST();
            }
            else
            {
                zve = (zre4 - ztabfb - vsp - vmt / 100 - VKAPA / 100);
                // When the base without vmt and VKAPA is negative, they are added back, the whole
                // sum is divided by 5 and taxed, and that tax is multiplied by 5.
                if (zve < 0)
                {
                    zve = (zve + vmt / 100 + VKAPA / 100);
                    zve = zve / 5;
                    zve = (Math.Floor(zve * 100)) / 100;
                    UPMLST();
                    st = st * 5;
                }
                else
                {
                    UPMLST();
                    stovmt = st;
                    // (VMT + VKAPA) / 500 is one fifth of the amounts after the usual division by
                    // 100.
                    zve = zve + (VMT + VKAPA) / 500;
                    zve = Math.Floor(zve * 100) / 100;
                    UPMLST();
                    st = (st - stovmt) * 5 + stovmt;
                }
            }
        }

        private void UPVKVLZZ()
        {
            UPVKV();
            jw = vkv;
            UPANTEIL();
            vkvlzz = anteil1;
        }

        /// <summary>
        /// vkv is the larger of vsp2 and vsp3, times 100, and is 0 unless PKV &gt; 0.
        /// </summary>
        private void UPVKV()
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

        private void UPLSTLZZ()
        {
            jw = LSTJAHR * 100;
            UPANTEIL();
            lstlzz = anteil1;
        }

        /// <summary>
        /// Values below 1 count as 0. x is zve divided by kztab and floored, so with kztab 2 the
        /// tariff sees half the income and UPTAB17 doubles the result. STKL below 5 goes straight
        /// to UPTAB17, others go through MST56.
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
                x = Math.Floor(zve / kztab);
            }

            if (STKL < 5)
            {
                UPTAB17();
            }
            else
            {
                MST56();
            }
        }

        /// <summary>
        /// vsp1 is zre4vp, capped at bbgrv, times tbsvorv and then rvsatzan, each floored to cents;
        /// it is 0 when KRV &gt; 1. vsp2 is 12% of zre4vp, capped at vhb. Example: zre4vp 50000
        /// gives 34000 and then 3179; vsp2 of 6000 is capped to 1900 (3000 for STKL 3), so vspn is
        /// ceil(5079) = 5079.
        /// </summary>
        private void UPEVP()
        {
            if (KRV > 1)
            {
                vsp1 = 0;
            }
            else
            {
                if (zre4vp > bbgrv)
                {
                    zre4vp = bbgrv;
                }

                vsp1 = (Math.Floor(tbsvorv * zre4vp * 100)) / 100;
                vsp1 = Math.Floor(rvsatzan * vsp1 * 100) / 100;
            }

            vsp2 = (Math.Floor(0.12m * zre4vp * 100)) / 100;

            if (STKL == 3)
                vhb = 3000;
            else
                vhb = 1900;

            if (vsp2 > vhb)
                vsp2 = vhb;

            vspn = Math.Ceiling(vsp1 + vsp2);
            // MVSP caps zre4vp at bbgkvpv in place and sets vsp; vspn then replaces vsp only when
            // it is larger than VSP.
            MVSP();

            if (vspn > VSP)
                vsp = vspn;
        }

        /// <summary>
        /// With PKV &gt; 0, vsp3 is floor(PKPV × 12) / 100 (0 for STKL 6), and for PKV 2 it is
        /// reduced by zre4vp times kvsatzag + pvsatzag. Otherwise vsp3 is zre4vp times kvsatzan +
        /// pvsatzan. Example: zre4vp 52200 with 0.081 + 0.01275 gives 4893.75.
        /// </summary>
        private void MVSP()
        {
            if (zre4vp > bbgkvpv)
                zre4vp = bbgkvpv;

            if (PKV > 0)
            {
                if (STKL == 6)
                {
                    vsp3 = 0;
                }
                else
                {
                    vsp3 = (Math.Floor(PKPV * 12)) / 100;

                    if (PKV == 2)
                    {
                        vsp3 = (Math.Floor((vsp3 - (zre4vp * (kvsatzag + pvsatzag))) * 100)) / 100;
                    }
                }
            }
            else
            {
                vsp3 = Math.Floor(zre4vp * (kvsatzan + pvsatzan) * 100) / 100;
            }

            vsp = Math.Ceiling(vsp3 + vsp1);
        }

        /// <summary>
        /// zzx keeps the input because UP56 overwrites x. Up to w1stkl5 the UP56 result stands.
        /// Between w1 and w2 it takes the lower of that result and UP56 at w1 plus 42% of the
        /// excess. Above w2 the value at w2 is extended by 42% up to w3 and by 45% beyond.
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
                UP56();

                if (zzx > w1stkl5)
                {
                    vergl = st;
                    zx = w1stkl5;
                    UP56();
                    hoch = Math.Floor(st + (zzx - w1stkl5) * 0.42m);

                    if (hoch < vergl)
                        st = hoch;
                    else
                        st = vergl;
                }
            }
        }

        /// <summary>
        /// Takes the larger of two values: twice the tariff gap between 1.25 × zx and 0.75 × zx,
        /// and 14% of zx. Example: tariff values of 3000 and 1000 give diff 4000, and zx 20000
        /// gives mist 2800, so st is 4000. kztab is 1 here, since only stkl 3 sets it to 2.
        /// </summary>
        private void UP56()
        {
            x = Math.Floor((zx * 1.25m) * 100) / 100;
            UPTAB17();
            st1 = st;
            x = Math.Floor((zx * 0.75m) * 100) / 100;
            UPTAB17();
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
        /// solzfrei doubles for kztab 2; MPARA resets it on each run and MSOLZ runs once per run,
        /// so the change does not build up. The yearly amount is 5.5% of jbmg, floored to cents,
        /// but at most 20% of the part above solzfrei. Example: jbmg 1000 with solzfrei 972 gives
        /// 55 against 5.6, so 5.6 goes to UPANTEIL.
        /// </summary>
        private void MSOLZ()
        {
            solzfrei = solzfrei * kztab;

            if (jbmg > solzfrei)
            {
                solzj = (Math.Floor(((jbmg * 5.5m) / 100) * 100)) / 100;

                solzmin = ((jbmg - solzfrei) * 20) / 100;

                if (solzmin < solzj)
                {
                    solzj = solzmin;
                }

                jw = solzj * 100;
                UPANTEIL();
                solzlzz = anteil1;
            }
            else
            {
                solzlzz = 0;
            }

            if (R > 0)
            {
                jw = jbmg * 100;
                UPANTEIL();
                bk = anteil1;
            }
            else
            {
                bk = 0;
            }
        }

        /// <summary>
        /// Turns a yearly jw into a floored period share: LZZ 1 keeps it, 2 divides by 12, 3 takes
        /// 7/360 and 4 divides by 360. Any other code leaves anteil1 unchanged. Example: 120000
        /// with LZZ 3 gives 2333.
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
                    anteil1 = jw / 12;
                    anteil1 = (Math.Floor(anteil1));
                }
                else
                {
                    if (LZZ == 3)
                    {
                        anteil1 = jw * 7 / 360;
                        anteil1 = (Math.Floor(anteil1));
                    }
                    else
                    {
                        if (LZZ == 4)
                        {
                            anteil1 = jw / 360;
                            anteil1 = (Math.Floor(anteil1));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets lzz to 1, and zmvb to 12 when ZMVB is 0, keeping the old values in lzz_temp and
        /// zmvb_temp for LST to restore.
        /// </summary>
        private void MSONST()
        {
            lzz_temp = LZZ;
            lzz = 1;
            zmvb_temp = zmvb;

            if (ZMVB == 0)
            {
                zmvb = 12;
            }

            if (SONSTB == 0)
            {
                vkvsonst = 0;
                lstso = 0;
                sts = 0;
                solzs = 0;
                bks = 0;
            }
            else
            {
                // MOSONST first yields lstoso, the tax without SONSTB. The recomputation then adds
                // SONSTB and VBS, takes vbezbso from STERBE, and keeps the rise from lstoso to
                // lstso.
                MOSONST();
                UPVKV();
                vkvsonst = vkv;
                zre4j = ((Math.Floor(JRE4 + SONSTB)) / 100);
                zvbezj = ((Math.Floor(JVBEZ + VBS)) / 100);
                vbezbso = STERBE;
                MRE4SONST();
                MLSTJAHR();
                wvfrbm = (zve - gfb) * 100;

                if (wvfrbm < 0)
                    wvfrbm = 0;

                UPVKV();
                vkvsonst = (vkv - VKVSONST);
                lstso = st * 100;
                // The difference is scaled, divided by 100, floored and multiplied back, so sts is
                // a multiple of 100. Example: lstso 523456 and lstoso 400000 give 123456 and then
                // 123400 with a factor of 1.
                sts = (((Math.Floor(((lstso - lstoso) * F) / 100)) * 100));

                if (STS < 0)
                    sts = 0;

                solzs = (Math.Floor(STS * 0.055m));

                if (R > 0)
                {
                    bks = STS;
                }
                else
                {
                    bks = 0;
                }
            }
        }

        /// <summary>
        /// Taxes vmt and VKAPA after clearing a negative VKAPA. lst1 is the tax without them, lst3
        /// the tax with them in full (kennvmt 2), and lst2 the tax under the one-fifth method
        /// (kennvmt 1). stv is the smaller rise over lst1, 0 if negative and otherwise rounded down
        /// to a multiple of 100; solzv is 5.5% of it.
        /// </summary>
        private void MVMT()
        {
            if (VKAPA < 0)
                vkapa = 0;

            if (VMT + VKAPA > 0)
            {
                if (lstso == 0)
                {
                    // When MSONST left lstso at 0, MOSONST runs here so that lstoso and vfrbs1
                    // exist before MRE4SONST reads vfrbs1.
                    MOSONST();
                    lst1 = lstoso;
                }
                else
                {
                    lst1 = lstso;
                }

                vbezbso = STERBE + VKAPA;
                zre4j = (Math.Floor(JRE4 + SONSTB + VMT + VKAPA) / 100);
                zvbezj = (Math.Floor(JVBEZ + VBS + VKAPA) / 100);
                kennvmt = 2;
                MRE4SONST();
                MLSTJAHR();
                lst3 = st * 100;
                // MRE4ABZ rebuilds zre4vp from zre4j, with ENTSCH removed since kennvmt is still
                // 2, so JRE4ENT and SONSTENT must be subtracted again.
                MRE4ABZ();
                zre4vp = zre4vp - JRE4ENT / 100 - (SONSTENT / 100);
                kennvmt = 1;
                MLSTJAHR();
                lst2 = st * 100;
                stv = (lst2 - lst1);
                lst3 = lst3 - lst1;

                if (lst3 < STV)
                    stv = lst3;

                if (STV < 0)
                {
                    stv = 0;
                }
                else
                {
                    stv = STV * F;
                    stv = (Math.Floor((STV / 100))) * 100;
                }

                solzv = (Math.Floor(STV * 0.055m));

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
        /// Taxes the yearly JRE4 and JVBEZ amounts alone, in the same order as the main run. lstoso
        /// holds that tax times 100, and vfrbs1 holds the deductions, which MRE4SONST later
        /// subtracts.
        /// </summary>
        private void MOSONST()
        {
            zre4j = (jre4 / 100);
            zvbezj = (jvbez / 100);
            jlfreib = (jfreib / 100);
            jlhinzu = (jhinzu / 100);
            MRE4();
            MRE4ABZ();
            zre4vp = zre4vp - (jre4ent / 100);
            MZTABFB();
            vfrbs1 = (anp + fvb + fvbz) * 100;
            MLSTJAHR();
            wvfrbo = (zve - gfb) * 100;

            if (wvfrbo < 0)
                wvfrbo = 0;

            lstoso = st * 100;
        }

        /// <summary>
        /// Repeats the allowance chain for the year with the added amounts. fvb is swapped for
        /// fvbso before MRE4ABZ, and fvbz for fvbzso before MZTABFB, so ztabfb uses the variant
        /// that includes vbezbso; vfrbs2 is the growth of the deductions over vfrbs1.
        /// </summary>
        private void MRE4SONST()
        {
            MRE4();
            fvb = fvbso;
            MRE4ABZ();
            zre4vp = zre4vp - (JRE4ENT / 100) - (SONSTENT / 100);
            fvbz = fvbzso;
            MZTABFB();
            vfrbs2 = (anp + fvb + fvbz) * 100 - vfrbs1;
        }

        /// <summary>
        /// Applies a piecewise tariff to x, each result floored: 0 up to gfb, two quadratic zones
        /// up to 13769 and 54057, then linear 42% and 45% rates. The result is multiplied by kztab.
        /// Example: x 20000 gives y 0.6231 and floor((0.6231 × 223.76 + 2397) × 0.6231 + 939.57) =
        /// 2520.
        /// </summary>
        private void UPTAB17()
        {
            if (x < (gfb + 1))
            {
                st = 0;
            }
            else
            {
                if (x < 13770)
                {
                    y = ((x - gfb) / 10000);
                    // y is truncated to six decimals before it enters the polynomial.
                    y = Math.Floor(y * 1000000) / 1000000;
                    rw = y * 1007.27m;
                    rw = rw + 1400;
                    st = Math.Floor(rw * y);
                }
                else
                {
                    if (x < 54058)
                    {
                        y = ((x - 13769) / 10000);
                        y = Math.Floor(y * 1000000) / 1000000;

                        rw = y * 223.76m;
                        rw = (rw + 2397);
                        rw = (rw * y);
                        st = Math.Floor(rw + 939.57m);
                    }
                    else
                    {
                        if (x < 256304)
                        {
                            st = Math.Floor((x * 0.42m) - 8475.44m);
                        }
                        else
                        {
                            st = Math.Floor((x * 0.45m) - 16164.53m);
                        }
                    }
                }
            }

            st = st * kztab;
        }

        #endregion
    }
}
