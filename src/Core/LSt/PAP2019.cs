/*
 * Computes an annual tariff tax and converts it to the pay period. LST(PAPEingabe) copies the
 * inputs into fields and then runs LST(), which calls the steps in a fixed order because each step
 * reads fields that earlier steps wrote. MRE4JL annualises the period amounts. MRE4 and MRE4ALTE
 * derive the fvb, fvbz and alte allowances from the tab arrays. MRE4ABZ, MZTABFB, UPEVP and
 * MLSTJAHR reduce income to zve, and UPTAB19 or MST56 apply the tariff. MSONST and MVMT then tax
 * the year with and without one-off and VMT/VKAPA amounts and keep the difference; while they run,
 * lzz is forced to 1 until LST() restores it.
 */
namespace KompaktRechner.Core.LSt
{
    public class PAP2019 : PAP
    {
        public override void LST(PAPEingabe param)
        {
            // The inputs are copied field by field before LST() runs, because every later step
            // works only on this object's state.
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

            // Results are left in fields such as lstlzz, vkvlzz, solzlzz, bk, sts, bks, stv, solzv
            // and bkv.
            LST();
        }

        /*       Berechnung der Lohnsteuer für den laufenden Arbeitslohn      */
        public override void LST()
        {
            InternClear();
            MPARA();
            MRE4JL();
            // vbezbso and kennvmt are zeroed before MRE4 and MRE4ABZ, which read them. With both
            // at zero, the regular allowances are computed and ENTSCH is not subtracted, since
            // MRE4ABZ does that only when kennvmt is 2.
            vbezbso = 0;
            kennvmt = 0;
            MRE4();
            MRE4ABZ();
            MBERECH();
            // MSONST must run between MBERECH and MVMT. It switches lzz to annual mode, and MVMT
            // reuses its lstso to decide whether the base tax without extras must be recomputed.
            MSONST();
            MVMT();
            // Restores the period code and month count that MSONST saved before it forced annual
            // mode.
            lzz = lzz_temp;
            zmvb = zmvb_temp;
        }

        protected override void ParameterVersorgungsfreibetrag()
        {
            // Five tables indexed 1 to 36, with index 0 unused. MRE4 reads tab1 as the rate, tab2
            // as the cap and tab3 as the fvbz amount; MRE4ALTE reads tab4 as the rate and tab5 as
            // the cap.
            tab1 = new decimal[37];
            tab2 = new decimal[37];
            tab3 = new decimal[37];
            tab4 = new decimal[37];
            tab5 = new decimal[37];


            tab1[1] = 0.4M;
            tab2[1] = 3000;
            tab3[1] = 900;
            tab4[1] = 0.4M;
            tab5[1] = 1900;

            //####################################################################
            //               2005 / 2006-2020                     2040 >=
            //####################################################################
            for (int j = 2; j < 17; j++)
            {
                // Indices 2 to 16 step down from index 1, for example tab2[2] = 3000 - 120 = 2880
                // and tab3[2] = 900 - 36 = 864. Each tab4 entry is derived from the previous tab1
                // entry.
                tab1[j] = tab1[j - 1] - 0.016M;
                tab2[j] = tab2[j - 1] - 120;
                tab3[j] = tab3[j - 1] - 36;
                tab4[j] = tab1[j - 1] - 0.016M;
                tab5[j] = tab5[j - 1] - 76;
            }
            for (int j = 17; j < 37; j++)
            {
                // From index 17 the steps are halved. Index 16 holds tab2 1200, tab3 360, tab5 760
                // and tab1 0.16, so twenty further steps bring every table to 0 at index 36, e.g.
                // 1200 - 20 × 60 = 0.
                tab1[j] = tab1[j - 1] - 0.008M;
                tab2[j] = tab2[j - 1] - 60;
                tab3[j] = tab3[j - 1] - 18;
                tab4[j] = tab1[j - 1] - 0.008M;
                tab5[j] = tab5[j - 1] - 38;
                tab1[24] = 0.096M;
                tab4[24] = 0.096M;
            }
        }

        /*       Lohnsteuer                                                   */
        private void MPARA()
        {
            // Only KRV 0 or 1 sets bbgrv and the rv rates. For higher KRV these fields stay as
            // they are, and UPEVP sets vsp1 to 0 instead.
            if (KRV < 2)
            {
                if (KRV == 0)
                {
                    bbgrv = 80400;
                }
                else
                { //Ostdeutschland
                    bbgrv = 73800;
                }
                rvsatzan = 0.093M;
                tbsvorv = 0.76M;
            }
            bbgkvpv = 54450;
            // Half of KVZ, taken as a percentage, is added to 0.07. KVZ 0.9 gives 0.9 / 2 / 100 +
            // 0.07 = 0.0745.
            kvsatzan = KVZ / 2 / 100 + 0.07M;
            kvsatzag = 0.0745M;
            // With PVS 1 the employee share pvsatzan is the larger one (0.02025 against 0.01025);
            // otherwise both shares are 0.01525. PVZ 1 then raises only pvsatzan, by 0.0025.
            if (PVS == 1)
            {
                pvsatzan = 0.02025M;
                pvsatzag = 0.01025M;
            }
            else
            {
                pvsatzan = 0.01525M;
                pvsatzag = 0.01525M;
            }
            if (PVZ == 1)
            {
                pvsatzan = pvsatzan + 0.0025M;
            }
            // MST56 uses the three w-stkl5 thresholds, UPTAB19 taxes income up to gfb at zero, and
            // MSOLZ compares jbmg with solzfrei.
            w1stkl5 = 10635;
            w2stkl5 = 27980;
            w3stkl5 = 212261;
            gfb = 9168;
            solzfrei = 972;
        }

        /*       Lohnsteuer                                                   */
        private void MRE4JL()
        {
            // Each period amount is converted to an annual amount and divided by 100. LZZ 1 is
            // taken as it is, 2 is multiplied by 12, 3 by 360/7 with the result floored before
            // scaling, and any other value by 360. Weekly RE4 70000 gives 70000 × 360 / 7 =
            // 3600000, then 36000.
            if (LZZ == 1)
            { //        JAHRESWERTE

                zre4j = RE4 / 100;
                zvbezj = VBEZ / 100;
                jlfreib = LZZFREIB / 100;
                jlhinzu = LZZHINZU / 100;
            }
            else if (LZZ == 2)
            {        //    MONATSWERTE
                zre4j = RE4 * 12 / 100;
                zvbezj = VBEZ * 12 / 100;
                jlfreib = LZZFREIB * 12 / 100;
                jlhinzu = LZZHINZU * 12 / 100;
            }
            else if (LZZ == 3)
            { //    WOCHENWERTE
                zre4j = RE4 * 360 / 7;
                zre4j = System.Math.Floor(zre4j) / 100;
                zvbezj = VBEZ * 360 / 7;
                zvbezj = System.Math.Floor(zvbezj) / 100;
                jlfreib = LZZFREIB * 360 / 7;
                jlfreib = System.Math.Floor(jlfreib) / 100;
                jlhinzu = LZZHINZU * 360 / 7;
                jlhinzu = System.Math.Floor(jlhinzu) / 100;
            }
            else
            { //        TAGESWERTE
                zre4j = RE4 * 360 / 100;
                zvbezj = VBEZ * 360 / 100;
                jlfreib = LZZFREIB * 360 / 100;
                jlhinzu = LZZHINZU * 360 / 100;
            }
            // When AF is 0, f is set to 1 whatever the input was.
            if (AF == 0)
            {
                f = 1;
            }
        }

        /*       Lohnsteuer                                                   */
        private void MRE4()
        {
            // With no annual zvbezj, all four allowances are zero and the table lookup is skipped;
            // MRE4ALTE still runs.
            if (zvbezj == 0)
            {
                fvbz = 0;
                fvb = 0;
                fvbzso = 0;
                fvbso = 0;
            }
            else
            {
                // VJAHR becomes a table index clamped to 1..36. VJAHR 2010 gives j = 6.
                if (VJAHR < 2006)
                {
                    j = 1;
                }
                else if (VJAHR < 2040)
                {
                    j = VJAHR - 2004;
                }
                else
                {
                    j = 36;
                }
                // In annual mode the cap and fvbz are prorated by the ZMVB months, so tab2[1] 3000
                // with ZMVB 6 gives hfvb 1500. In the other modes vbezb extrapolates VBEZM to 12
                // months plus VBEZS, and the full table values apply.
                if (LZZ == 1)
                { /*        Jahresberechnung                     */
                    vbezb = VBEZM * ZMVB + VBEZS;
                    hfvb = tab2[j] / 12 * ZMVB;
                    fvbz = System.Math.Ceiling(tab3[j] / 12 * ZMVB);
                }
                else
                {
                    vbezb = (VBEZM) * 12 + VBEZS;
                    hfvb = tab2[j];
                    fvbz = tab3[j];
                }
                // vbezb is still scaled by 100, so dividing by 100 after the rate gives the annual
                // amount. vbezb 1200000 at rate 0.4 gives 4800, which the tab2[1] cap reduces to
                // 3000; the result is also limited to zvbezj.
                fvb = System.Math.Ceiling(vbezb * tab1[j] / 100);
                if (fvb > hfvb)
                {
                    fvb = hfvb;
                }

                if (fvb > zvbezj)
                {
                    fvb = zvbezj;
                }

                // The so variants add the rate applied to vbezbso. While vbezbso is 0, fvbso is
                // fvb rounded up, capped at tab2[j]. MRE4SONST later puts these values in place of
                // fvb and fvbz.
                fvbso = System.Math.Ceiling(fvb + vbezbso * tab1[j] / 100);
                if (fvbso > tab2[j])
                {
                    fvbso = tab2[j];
                }
                // fvbzso may not exceed what is left of vbezb plus vbezbso after fvbso, nor
                // tab3[j].
                hfvbzso = (vbezb + vbezbso) / 100 - fvbso;

                fvbzso = System.Math.Ceiling(fvbz + vbezbso / 100);
                if (fvbzso > hfvbzso)
                {
                    fvbzso = System.Math.Ceiling(hfvbzso);
                }

                if (fvbzso > tab3[j])
                {
                    fvbzso = tab3[j];
                }

                // The regular fvbz is likewise limited to what remains of vbezb after fvb, rounded
                // up.
                hfvbz = vbezb / 100 - fvb;
                if (fvbz > hfvbz)
                {
                    fvbz = System.Math.Ceiling(hfvbz);
                }
            }
            MRE4ALTE();
        }

        /*       Lohnsteuer                                                   */
        private void MRE4ALTE()
        {
            // alte applies only when ALTER1 is set. The index comes from AJAHR, clamped the same
            // way as VJAHR, and the base leaves zvbezj out. zre4j 30000 with zvbezj 0 and k 1
            // gives 30000 × 0.4 = 12000, capped at tab5[1] = 1900.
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
                else if (AJAHR < 2040)
                {
                    k = AJAHR - 2004;
                }
                else
                {
                    k = 36;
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

        /*       Lohnsteuer                                                   */
        private void MRE4ABZ()
        {
            // The annual wage less the allowances plus jlhinzu, floored at zero, is the income
            // MLSTJAHR starts from.
            zre4 = zre4j - FVB - ALTE - jlfreib + jlhinzu;
            if (zre4 < 0)
            {
                zre4 = 0;
            }
            // zre4vp keeps the unreduced annual wage as the base for UPEVP and MVSP, which cap it
            // in place. In MVMT's kennvmt 2 pass, ENTSCH is removed from it.
            zre4vp = zre4j;
            if (kennvmt == 2)
            {
                zre4vp -= ENTSCH / 100;
            }
            zvbez = zvbezj - FVB;
            if (zvbez < 0)
            {
                zvbez = 0;
            }
        }

        /*       Lohnsteuer                                                   */
        private void MBERECH()
        {
            // MZTABFB must run before MLSTJAHR, because it fixes ztabfb and kztab, which both zve
            // and the tariff use.
            MZTABFB();
            vfrb = (anp + fvb + fvbz) * 100;
            MLSTJAHR();
            // wvfrb is the excess of zve over gfb, scaled by 100 and floored at 0.
            wvfrb = (zve - gfb) * 100;
            if (wvfrb < 0)
            {
                wvfrb = 0;
            }
            // The annual tax times F is floored to whole units. UPLSTLZZ then converts it to the
            // pay period, and UPVKVLZZ does the same for vkv.
            lstjahr = System.Math.Floor(st * F);
            UPLSTLZZ();
            UPVKVLZZ();
            // With ZKF above zero, the tax is recomputed with kfb added to ztabfb only to produce
            // jbmg, while lstlzz keeps the result without kfb. MRE4ABZ reruns first to rebuild
            // zre4 and zre4vp.
            if (zkf > 0)
            {
                ztabfb = ztabfb + kfb;
                MRE4ABZ();
                MLSTJAHR();
                jbmg = System.Math.Floor(st * F);
            }
            else
            {
                jbmg = lstjahr;
            }
            MSOLZ();
        }

        private void MZTABFB()
        {
            // anp combines up to 102 against zvbez after fvbz and up to 1000 against the wage
            // above zvbez, each limited to the amount it applies to. STKL 1 with zvbez 0 and zre4
            // 600 gives anp = 600.
            anp = 0;
            // fvbz is first cut down to the zvbez that actually remains.
            if (zvbez >= 0 && zvbez < fvbz)
            {
                fvbz = zvbez;
            }
            if (STKL < 6)
            {
                if (zvbez > 0)
                {
                    if (zvbez - FVBZ < 102)
                    {
                        anp = System.Math.Ceiling(zvbez - FVBZ);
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
            if (STKL < 6 && zre4 > zvbez)
            {
                if (zre4 - zvbez < 1000)
                {
                    anp = System.Math.Ceiling(anp + zre4 - zvbez);
                }
                else
                {
                    anp = anp + 1000;
                }
            }
            // kztab 2, set only for STKL 3, makes UPMLST halve x and UPTAB19 double st. kfb is ZKF
            // × 7620, halved for STKL 4 and zero for 5 and 6.
            kztab = 1;
            switch (STKL)
            {
                case 1:
                    {
                        sap = 36;
                        kfb = ZKF * 3810M * 2;
                        break;
                    }
                case 2:
                    {
                        efa = 1908;
                        sap = 36;
                        kfb = ZKF * 3810M * 2;
                        break;
                    }
                case 3:
                    {
                        kztab = 2;
                        sap = 36;
                        kfb = ZKF * 3810M * 2;
                        break;
                    }
                case 4:
                    {
                        sap = 36;
                        kfb = ZKF * 3810M;
                        break;
                    }
                case 5:
                    {
                        sap = 36;
                        kfb = 0;
                        break;
                    }
                case 6:
                    {
                        kfb = 0;
                        break;
                    }
            }
            // ztabfb sums the amounts MLSTJAHR subtracts; efa is assigned here only for STKL 2.
            ztabfb = efa + anp + sap + fvbz;
        }

        /*       Lohnsteuer                                                   */
        private void MLSTJAHR()
        {
            // UPEVP runs first because it sets vsp, which is deducted below.
            UPEVP();
            // kennvmt 1 applies a fifth rule: one fifth of VMT and VKAPA is added to zve, and the
            // tax increase is multiplied by 5. With tax 1000 without the fifth and 1100 with it,
            // st = 100 × 5 + 1000 = 1500.
            if (kennvmt == 1)
            {
                zve = zre4 - ztabfb - vsp - vmt / 100 - VKAPA / 100;
                // Truncates zve to two decimals, as the other branches also do.
                zve = System.Math.Floor(zve * 100);
                zve = zve / 100;
                // If zve is negative without the extras, the extras plus that negative remainder
                // are divided by 5, taxed, and st is multiplied by 5.
                if (zve < 0)
                {
                    zve = (zve + vmt / 100 + VKAPA / 100) / 5;
                    zve = System.Math.Floor(zve * 100);
                    zve = zve / 100;
                    UPMLST();
                    st = st * 5;
                    return;
                }
                else
                {
                    UPMLST();
                    stovmt = st;
                    zve += (VMT + VKAPA)
                       / 500;
                    zve = System.Math.Floor(zve * 100);
                    zve = zve / 100;
                    UPMLST();
                    st = (st - stovmt) * 5 + stovmt;
                }
            }
            else
            {
                zve = zre4 - ztabfb - vsp;
                zve = System.Math.Floor(zve * 100);
                zve = zve / 100;
                UPMLST();
            }
        }

        /*       Lohnsteuer                                                   */
        private void UPVKVLZZ()
        {
            // vkv, scaled by 100, is converted to the pay period through the jw and anteil1
            // fields, which every UPANTEIL caller shares. Each caller therefore reads anteil1
            // right after setting jw.
            UPVKV();
            jw = vkv;
            UPANTEIL();
            vkvlzz = anteil1;
        }

        /*       Lohnsteuer                                                   */
        private void UPVKV()
        {
            // Only with PKV set is the larger of vsp2 and vsp3 from the last UPEVP run used; with
            // PKV 0, vkv is 0.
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

        /*       Lohnsteuer                                                   */
        private void UPLSTLZZ()
        {
            jw = LSTJAHR * 100;
            UPANTEIL();
            lstlzz = anteil1;
        }

        /*       Lohnsteuer                                                   */
        private void UPMLST()
        {
            // zvefaktor keeps zve before an income below 1 is zeroed. x is the income per kztab
            // part. STKL below 5 uses UPTAB19 directly, while 5 and 6 go through MST56.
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
            {
                UPTAB19();
            }
            else
            {
                MST56();
            }
        }

        /*       Lohnsteuer                                                   */
        private void UPEVP()
        {
            // vsp1 is tbsvorv of the capped wage, then rvsatzan of that, each rounded down to
            // hundredths. zre4vp 40000 gives 30400, then 2827.20.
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
                vsp1 = System.Math.Floor(tbsvorv * zre4vp * 100);
                vsp1 = vsp1 / 100;
                vsp1 = System.Math.Floor(rvsatzan * vsp1 * 100);
                vsp1 = vsp1 / 100;
            }
            // vsp2 is 12 percent of zre4vp, capped at 3000 for STKL 3 and 1900 otherwise.
            vsp2 = System.Math.Floor(0.12M * zre4vp * 100);
            vsp2 = vsp2 / 100;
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
            // vspn is computed before MVSP overwrites vsp, and it replaces vsp only when it
            // exceeds VSP.
            vspn = System.Math.Ceiling(vsp1 + vsp2);
            MVSP();
            if (vspn > VSP)
            {
                vsp = vspn;
            }
        }

        /*       Lohnsteuer                                                   */
        private void MVSP()
        {
            // Capping here changes zre4vp for the rest of the run, including later MLSTJAHR calls.
            if (zre4vp > bbgkvpv)
            {
                zre4vp = bbgkvpv;
            }
            // PKV 0 applies the employee shares of both rates to the wage. With PKV set, PKPV × 12
            // is scaled down by 100, and PKV 2 subtracts the employer-rate share of the wage; STKL
            // 6 gets 0.
            if (PKV > 0)
            {
                if (STKL == 6)
                {
                    vsp3 = 0;
                }
                else
                {
                    vsp3 = System.Math.Floor(PKPV * 12);
                    vsp3 = vsp3 / 100;
                    if (PKV == 2)
                    {
                        vsp3 = System.Math.Floor((vsp3 - zre4vp * (kvsatzag + pvsatzag)) * 100);
                        vsp3 = vsp3 / 100;
                    }
                }
            }
            else
            {
                vsp3 = System.Math.Floor(zre4vp * (kvsatzan + pvsatzan) * 100);
                vsp3 = vsp3 / 100;
            }
            vsp = System.Math.Ceiling(vsp3 + vsp1);
        }

        /*       Lohnsteuer                                                   */
        private void MST56()
        {
            // Tax up to w2stkl5 comes from UP56, then 42 percent applies up to w3stkl5 and 45
            // percent above it. zzx 300000 adds floor(184281 × 0.42) and then 87739 × 0.45, each
            // floored.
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
                // Between w1stkl5 and w2stkl5, the lower of the full UP56 value and UP56 at
                // w1stkl5 plus 42 percent on the rest is used.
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

        /*       Lohnsteuer                                                   */
        private void UP56()
        {
            // Taxes 1.25 and 0.75 times zx with UPTAB19 and takes twice the difference, but at
            // least 14 percent of zx rounded down; for zx 10000 that minimum is 1400.
            x = System.Math.Floor(zx * 1.25M * 100);
            x = x / 100;
            UPTAB19();
            st1 = st;
            x = System.Math.Floor(zx * 0.75M * 100);
            x = x / 100;
            UPTAB19();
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

        /*       Lohnsteuer                                                   */
        private void MSOLZ()
        {
            // solzfrei is overwritten in place and doubled for kztab 2; MPARA resets it on every
            // LST run.
            solzfrei = solzfrei * kztab;
            // solzj is 5.5 percent of jbmg, but no more than 20 percent of the excess over
            // solzfrei. jbmg 1000 with limit 972 gives min(55.00, 5.60) = 5.60.
            if (jbmg > solzfrei)
            {
                solzj = jbmg * 0.055M;
                solzj = System.Math.Floor(solzj * 100);
                solzj = solzj / 100;
                solzmin = (jbmg - solzfrei) * 0.2M;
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
            // With R set, jbmg is also converted to the period as bk.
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

        /*       Lohnsteuer                                                   */
        private void UPANTEIL()
        {
            // Divides the annual jw by the period count, rounding down: 12 for LZZ 2, 360/7 for 3
            // and 360 for 4. LZZ 1 returns jw unchanged, and other values leave anteil1 as it was.
            // Monthly jw 120050 gives 10004.
            if (LZZ == 1)
            {
                anteil1 = jw;
                return;
            }
            else
            {
                if (LZZ == 2)
                {
                    anteil1 = jw / 12;
                    anteil1 = System.Math.Floor(anteil1);
                    return;
                }
                else
                {
                    if (LZZ == 3)
                    {
                        anteil1 = jw * 7 / 360;
                        anteil1 = System.Math.Floor(anteil1);
                        return;
                    }
                    else
                    {
                        if (LZZ == 4)
                        {
                            anteil1 = jw / 360;
                            anteil1 = System.Math.Floor(anteil1);
                            return;
                        }
                    }

                }
            }
        }

        /*       Lohnsteuer                                                   */
        private void MSONST()
        {
            // Saves lzz and zmvb and forces annual mode, so UPANTEIL passes values through and
            // MRE4 prorates by ZMVB months, using 12 when ZMVB is 0.
            lzz_temp = LZZ;
            lzz = 1;
            zmvb_temp = zmvb;
            if (ZMVB == 0)
            {
                zmvb = 12;
            }
            // Without SONSTB every one-off result is zero.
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
                // MOSONST puts the tax without SONSTB in lstoso. The year totals including SONSTB
                // and VBS are then taxed with MRE4SONST's allowances, and the difference times F
                // gives sts.
                MOSONST();
                UPVKV();
                vkvsonst = vkv;
                zre4j = System.Math.Floor(JRE4 + SONSTB) / 100.0M;
                zvbezj = System.Math.Floor(JVBEZ + VBS) / 100.0M;
                // STERBE feeds vbezbso so that MRE4 includes it in fvbso and fvbzso.
                vbezbso = STERBE;
                MRE4SONST();
                MLSTJAHR();
                wvfrbm = (zve - gfb) * 100;
                if (wvfrbm < 0)
                {
                    wvfrbm = 0;
                }
                UPVKV();
                vkvsonst = vkv - VKVSONST;
                lstso = st * 100;
                sts = System.Math.Floor((lstso - lstoso) * F / 100);
                sts = STS * 100;
                if (STS < 0)
                {
                    sts = 0;
                }
                solzs = System.Math.Floor(STS * 0.055M / 1);
                // bks copies STS only when R is set.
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

        private void MVMT()
        {
            // A negative VKAPA is treated as 0.
            if (VKAPA < 0)
                vkapa = 0;
            if (VMT + VKAPA > 0)
            {
                // The base tax lst1 reuses lstso when MSONST produced one; otherwise MOSONST
                // computes it.
                if (lstso == 0)
                {
                    MOSONST();
                    lst1 = lstoso;
                }
                else
                {
                    lst1 = lstso;
                }
                // lst3 taxes the extras normally, with kennvmt 2 removing ENTSCH from zre4vp. lst2
                // taxes the same income with the fifth rule.
                vbezbso = STERBE + VKAPA;
                zre4j = System.Math.Floor(JRE4 + SONSTB + VMT + VKAPA) / 100.0M;
                zvbezj = System.Math.Floor(JVBEZ + VBS + VKAPA) / 100.0M;
                kennvmt = 2;
                MRE4SONST();
                MLSTJAHR();
                lst3 = st * 100;
                MRE4ABZ();
                zre4vp = zre4vp - JRE4ENT / 100.0M - SONSTENT / 100.0M;
                kennvmt = 1;
                MLSTJAHR();
                lst2 = st * 100;
                // stv becomes the smaller of the two increases over lst1.
                stv = lst2 - lst1;
                lst3 = lst3 - lst1;

                if (lst3 < STV)
                {
                    stv = lst3;
                }
                // A negative stv becomes 0; otherwise it is multiplied by F and rounded down to a
                // multiple of 100.
                if (STV < 0)
                {
                    stv = 0;
                }
                else
                {
                    stv = STV * F;
                    stv = System.Math.Floor(STV / 100);
                    stv = STV * 100;
                }
                // solzv is 5.5 percent of stv rounded down, and bkv copies stv when R is set.
                solzv = System.Math.Floor(STV * 0.055M);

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

        /*       Lohnsteuer                                                   */
        private void MOSONST()
        {
            // Annual values are rebuilt from the year totals JRE4 and JVBEZ, and the regular chain
            // reruns to give the tax without extras in lstoso, scaled by 100. vfrbs1 keeps the
            // allowances for MRE4SONST.
            zre4j = JRE4 / 100.0M;
            zvbezj = JVBEZ / 100.0M;
            jlfreib = JFREIB / 100.0M;
            jlhinzu = JHINZU / 100.0M;
            MRE4();
            MRE4ABZ();
            zre4vp = zre4vp - JRE4ENT / 100.0M;
            MZTABFB();
            vfrbs1 = (anp + fvb + fvbz) * 100;
            MLSTJAHR();
            wvfrbo = (zve - gfb) * 100;
            if (wvfrbo < 0)
            {
                wvfrbo = 0;
            }
            lstoso = st * 100;
        }

        /*       Lohnsteuer                                                   */
        /*    Freibetrag fuer sonstige Bezuege                                */
        private void MRE4SONST()
        {
            // After MRE4, fvb and fvbz are replaced by fvbso and fvbzso before deductions and
            // MZTABFB run. vfrbs2 is the increase over vfrbs1.
            MRE4();
            fvb = fvbso;
            MRE4ABZ();
            zre4vp = zre4vp - JRE4ENT / 100.0M - SONSTENT / 100.0M;
            fvbz = fvbzso;
            MZTABFB();
            vfrbs2 = (anp + fvb + fvbz) * 100 - vfrbs1;
        }

        /*       Lohnsteuer                                                   */
        private void UPTAB19()
        {
            // Zero up to gfb. The next two zones are quadratic in y, the excess over the zone
            // start in ten-thousands truncated to six decimals, and above them the tax is linear
            // at 42 and 45 percent. x 10168 gives y 0.1, rw 1498.014 and st 149.
            if (x < gfb + 1)
            {
                st = 0;
            }
            else
                if (x < 14255)
                {/*-----------------------------------------*/
                    y = (x - gfb) / 10000;
                    y = System.Math.Floor(y * 1000000) / 1000000;
                    rw = y * 980.14M;
                    rw += 1400;
                    st = System.Math.Floor(rw * y);
                }
                else
                    if (x < 55961)
                    {/*--------------------------------------*/
                        y = (x - 14254) / 10000;
                        y = System.Math.Floor(y * 1000000) / 1000000;
                        rw = y * 216.16M;
                        rw += 2397;
                        rw = rw * y;
                        st = System.Math.Floor(rw + 965.58M);
                    }
                    else
                        if (x < 265327)
                        {/*---------------------------------------*/
                            st = System.Math.Floor(x * 0.42M - 8780.9M);
                        }
                        else
                        {/*----------------------------------------*/
                            st = System.Math.Floor(x * 0.45M - 16740.68M);
                        }
            // Multiplying by kztab means STKL 3 pays twice the tax on half the income.
            st = st * kztab;
        }
    }
}
