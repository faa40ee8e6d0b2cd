/*
 * Computes a wage tax and surcharge for one pay period by converting the period's pay to annual
 * euro amounts, deducting allowances, applying a progressive annual tariff and converting the
 * yearly results back to the period. The entry point LST copies the inputs into fields and then
 * runs fixed stages: parameters, annualisation, allowance and deduction steps, the regular
 * calculation, the special-payment calculation and the multi-year payment calculation. Every stage
 * reads and overwrites shared fields such as zre4j, zvbezj, zre4vp, zve, st, kztab and anteil1, so
 * helpers must run in the order shown. Inputs are in cents and work values are in euros, and
 * results are scaled back to cents.
 */
using System;

namespace KompaktRechner.Core.LSt
{
    public sealed class PAP2023 : PAP
    {
        /// <summary>
        /// Copies every input from the parameter object into its matching field before running the
        /// calculation, so a later call to the parameterless LST reuses these values.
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
            mbv = param.MBV;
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
            // Stages run in a fixed order because each one reads what the previous one left in
            // shared fields. vbezbso and kennvmt are zeroed before MRE4, so the regular run
            // ignores the death-year amount and the multi-year branches. MSONST switches lzz to 1
            // and may change zmvb, and the last two lines restore the values it saved.
            this.InternClear();
            this.MPARA();
            this.MRE4JL();
            vbezbso = 0;
            kennvmt = 0;
            this.MRE4();
            this.MRE4ABZ();
            this.MBERECH();
            this.MSONST();
            this.MVMT();
            this.lzz = this.lzz_temp;
            this.zmvb = this.zmvb_temp;
        }

        /// <summary>
        /// Builds five lookup tables indexed by a year number from 1 to 36, with index 0 never
        /// filled. Every table falls to 0 at index 36. For example, tab2 drops 120 per step to 1200
        /// at index 16 and then 60 per step to 0 at index 36. tab1 goes from 0.4 to 0.16 at index
        /// 16 and then to 0.
        /// </summary>
        protected override void ParameterVersorgungsfreibetrag()
        {
            // Versorgungsfreibetrag – Prozentsatz (§ 19 Abs. 2 EStG)
            tab1 = new decimal[37];
            // Versorgungsfreibetrag – Höchstbetrag (§ 19 Abs. 2 EStG)
            tab2 = new decimal[37];
            // Zuschlag zum Versorgungsfreibetrag (§ 19 Abs. 2 Satz 2 EStG)
            tab3 = new decimal[37];
            // Altersentlastungsbetrag § 24a EStG (Prozentwert)
            tab4 = new decimal[37];
            // Altersentlastungsbetrag § 24a EStG Höchstbetrag
            tab5 = new decimal[37];
            tab1[1] = 0.4M;
            tab2[1] = 3000;
            tab3[1] = 900;
            tab4[1] = 0.4M;
            tab5[1] = 1900;
            for (int i = 2; i < 17; i++)
            {
                tab1[i] = tab1[i - 1] - 0.016M;
                tab2[i] = tab2[i - 1] - 120;
                tab3[i] = tab3[i - 1] - 36;
                tab4[i] = tab1[i - 1] - 0.016M;
                tab5[i] = tab5[i - 1] - 76;
            }
            for (int i = 17; i < 37; i++)
            {
                tab1[i] = tab1[i - 1] - 0.008M;
                tab2[i] = tab2[i - 1] - 60;
                tab3[i] = tab3[i - 1] - 18;
                tab4[i] = tab1[i - 1] - 0.008M;
                tab5[i] = tab5[i - 1] - 38;
                // Index 24 is fixed at 0.096, which equals 0.16 minus 8 steps of 0.008.
                tab1[24] = 0.096M;
                tab4[24] = 0.096M;
            }
        }

        private void MPARA()
        {
            // Values of 2 or more leave the first three parameters untouched. UPEVP then sets vsp1
            // to 0 and never reads them.
            if (krv < 2)
            {
                if (krv == 0)
                {
                    bbgrv = 87600;
                }
                else
                {
                    bbgrv = 85200;
                }
                rvsatzan = 0.093M;
                tbsvorv = 1.00M;
            }
            bbgkvpv = 59850;
            // Example: kvz 1.6 gives 1.6/2/100 + 0.07 = 0.078.
            kvsatzan = kvz / 2 / 100 + 0.07M;
            kvsatzag = 0.078M;
            if (pvs == 1)
            {
                pvsatzan = 0.02025M;
                pvsatzag = 0.01025M;
            }
            else
            {
                pvsatzan = 0.01525M;
                pvsatzag = 0.01525M;
            }
            if (pvz == 1)
            {
                // The 0.0035 is added on top of whichever pvs branch ran.
                pvsatzan = pvsatzan + 0.0035M;
            }
            w1stkl5 = 12485;
            w2stkl5 = 31404;
            w3stkl5 = 222260;
            gfb = 10908;
            solzfrei = 17543;
        }

        /// <summary>
        /// Converts one period's cent amounts to annual euros. LZZ 1 is already yearly, 2
        /// multiplies by 12, 3 by 360/7 with flooring, and any other value by 360. Example: RE4
        /// 300000 with LZZ 2 gives zre4j 36000.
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
                zre4j = Math.Floor(RE4 * 360 / 7) / 100;
                zvbezj = Math.Floor(VBEZ * 360 / 7) / 100;
                jlfreib = Math.Floor(LZZFREIB * 360 / 7) / 100;
                jlhinzu = Math.Floor(LZZHINZU * 360 / 7) / 100;

            }
            else
            {
                zre4j = RE4 * 360 / 100;
                zvbezj = VBEZ * 360 / 100;
                jlfreib = LZZFREIB * 360 / 100;
                jlhinzu = LZZHINZU * 360 / 100;
            }
            if (AF == 0)
            {
                // With AF 0 the factor f is forced to 1, so later multiplications by f leave the
                // tax unchanged.
                f = 1;
            }
        }

        /// <summary>
        /// When zvbezj is non-zero, the year VJAHR is mapped to a table index. Years before 2006
        /// give 1, and 2010 gives 6. Years from 2040 on give 36, where every table entry is 0.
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
                // Ermittlung des maßgebenden Jahres j (§39b Abs. 2 Satz 5 Buchstabe b)
                if (VJAHR < 2006)
                {
                    j = 1;
                }
                else if (VJAHR < 2040)
                {
                    j = VJAHR - 2004;
                }
                else j = 36;

                // Berechnung der maßgebenden Versorgungsbezüge
                if (LZZ == 1)
                {
                    // A yearly period (LZZ 1) prorates by ZMVB months. Other periods assume 12
                    // months.
                    vbezb = VBEZM * ZMVB + VBEZS;
                    hfvb = tab2[j] / 12m * ZMVB;

                    // Zuschlag zum Versorgungsfreibetrag anteilig für Kalendermonate
                    fvbz = Math.Ceiling(tab3[j] / 12 * ZMVB);
                }
                else
                {
                    vbezb = VBEZM * 12 + VBEZS;
                    hfvb = tab2[j];

                    // Jahresbetrag des Zuschlags
                    fvbz = tab3[j];
                }
                // vbezb is in cents, so dividing by 100 gives euros. The result is capped by the
                // table maximum hfvb and by the annual amount zvbezj.
                fvb = Math.Ceiling(vbezb * tab1[j] / 100);
                if (fvb > hfvb) fvb = hfvb;
                if (fvb > zvbezj) fvb = zvbezj;

                /* Korrektur bei abweichendem Sterbejahr und sonstige Bezüge */
                fvbso = Math.Ceiling(fvb + vbezbso * tab1[j] / 100);
                if (fvbso > tab2[j]) fvbso = tab2[j];
                hfvbzso = (vbezb + vbezbso) / 100 - fvbso;
                fvbzso = Math.Ceiling(fvbz + vbezbso / 100);
                if (fvbzso > hfvbzso) fvbzso = Math.Ceiling(hfvbzso);
                if (fvbzso > tab3[j]) fvbzso = tab3[j];
                hfvbz = vbezb / 100 - fvb;
                // The supplement may not exceed what is left of the payments after fvb.
                if (fvbz > hfvbz) fvbz = Math.Ceiling(hfvbz);
            }
            // Altersentlastungsbetrag nach § 24a
            this.MRE4ALTE();
        }

        /// <summary>
        /// Without ALTER1 the amount is 0. Otherwise AJAHR maps to index k the same way VJAHR maps
        /// to j, and the percentage of the pay excluding zvbezj is rounded up and capped by
        /// tab5[k].
        /// </summary>
        private void MRE4ALTE()
        {
            if (ALTER1 == 0)
            {
                alte = 0;
                return;
            }
            // Ermittlung der Bemessungsgrundlage
            if (AJAHR < 2006)
            {
                k = 1;
            }
            else if (AJAHR < 2040)
            {
                k = AJAHR - 2004;
            }
            else k = 36;
            bmg = zre4j - zvbezj;
            alte = Math.Ceiling(bmg * tab4[k]);
            hbalte = tab5[k];
            if (alte > hbalte) alte = hbalte;
        }

        /// <summary>
        /// Produces the taxable annual pay zre4, never below 0, and resets zre4vp to the uncapped
        /// pay. Every caller that follows relies on this reset, because UPEVP and MVSP lower zre4vp
        /// in place.
        /// </summary>
        private void MRE4ABZ()
        {
            zre4 = zre4j - FVB - ALTE - jlfreib + jlhinzu;
            if (zre4 < 0) zre4 = 0;
            zre4vp = zre4j;
            // Only the kennvmt 2 pass of MVMT removes ENTSCH from the base used for the
            // deductions.
            if (kennvmt == 2) zre4vp = zre4vp - ENTSCH / 100;
            zvbez = zvbezj - FVB;
            if (zvbez < 0) zvbez = 0;
        }

        /// <summary>
        /// MZTABFB must run before MLSTJAHR because it sets ztabfb and kztab. When zkf is positive,
        /// the surcharge base jbmg is recomputed with kfb added to ztabfb. MRE4ABZ runs again first
        /// to restore zre4vp, which the first MLSTJAHR capped.
        /// </summary>
        private void MBERECH()
        {
            this.MZTABFB();
            vfrb = (anp + fvb + fvbz) * 100;
            this.MLSTJAHR();
            wvfrb = (zve - gfb) * 100;
            if (wvfrb < 0) wvfrb = 0;
            // The tax is scaled by f and floored to whole euros before UPLSTLZZ converts it to the
            // period.
            lstjahr = Math.Floor(st * f);
            this.UPLSTLZZ();

            /* Ermittlung des Solzuschlags */
            this.UPVKVLZZ();
            if (zkf > 0)
            {
                ztabfb = ztabfb + kfb;
                this.MRE4ABZ();
                this.MLSTJAHR();
                jbmg = Math.Floor(st * f);
            }
            else jbmg = lstjahr;
            this.MSOLZ();
        }

        /// <summary>
        /// Starts anp at 0. Classes below 6 get up to 102 on zvbez above fvbz and up to 1230 on pay
        /// above zvbez, both rounded up. Example: zre4 30000 and zvbez 0 give anp 1230, while zre4
        /// 500 gives anp 500.
        /// </summary>
        private void MZTABFB()
        {
            anp = 0;
            // fvbz may not exceed zvbez.
            if (zvbez >= 0 && zvbez < fvbz) fvbz = zvbez;
            if (stkl < 6)
            {
                if (zvbez > 0)
                {
                    /* Werbungskosten-Pauschbetrag für Versorgungsbezüge */
                    if (zvbez - FVBZ < 102)
                        anp = Math.Ceiling(zvbez - FVBZ);
                    else
                        anp = 102;
                }
            }
            else
            {
                fvbz = 0;
                fvbzso = 0;
            }
            if (stkl < 6 && zre4 > zvbez)
            {
                /* Arbeitnehmer-Pauschbetrag */
                if (zre4 - zvbez < 1230)
                    anp = Math.Ceiling(anp + zre4 - zvbez);
                else anp = anp + 1230;
            }
            // kztab 2 for class 3 makes UPMLST halve the income and UPTAB23 double the tax.
            kztab = 1;
            switch (stkl)
            {
                case 1:
                    sap = 36;
                    kfb = zkf * 8952;
                    break;
                case 2:
                    efa = 4260;
                    sap = 36;
                    kfb = zkf * 8952;
                    break;
                case 3:
                    kztab = 2;
                    sap = 36;
                    kfb = zkf * 8952;
                    break;
                case 4:
                    sap = 36;
                    kfb = zkf * 4476;
                    break;
                case 5:
                    sap = 36;
                    kfb = 0;
                    break;
                case 6:
                    kfb = 0;
                    break;
            }
            // efa is never cleared here, so an earlier class 2 value would remain in the field.
            ztabfb = efa + anp + sap + fvbz;
        }

        /// <summary>
        /// With kennvmt other than 1 this is a single tariff run on zve. With kennvmt 1 the extra
        /// amounts vmt and VKAPA are taxed by adding one fifth of them and multiplying the extra
        /// tax by 5. Example: if the tax without them is 3000 and with one fifth is 3400, st
        /// becomes 400*5 + 3000 = 5000.
        /// </summary>
        private void MLSTJAHR()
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
                zve = zre4 - ztabfb - vsp - vmt / 100 - VKAPA / 100;
                zve = Math.Floor(zve * 100) / 100;
                // If the base without the extra amounts is negative, the whole sum is divided by
                // 5, taxed, and the tax multiplied by 5.
                if (zve < 0)
                {
                    zve = (zve + vmt / 100 + VKAPA / 100) / 5;

                    zve = Math.Floor(zve * 100) / 100;
                    this.UPMLST();
                    st = st * 5;
                }
                else
                {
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
        /// Converts the annual amount from UPVKV to the pay period through UPANTEIL, using jw as
        /// input.
        /// </summary>
        private void UPVKVLZZ()
        {
            this.UPVKV();
            jw = vkv;
            this.UPANTEIL();
            vkvlzz = anteil1;
        }

        /// <summary>
        /// vsp2 and vsp3 come from the most recent UPEVP run. The larger one is returned in cents
        /// when PKV is positive, and 0 otherwise.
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
                vkv = 0;
        }

        private void UPLSTLZZ()
        {

            // Umrechnung der Jahreslohnsteuer auf den Lohnzahlungszeitraum
            jw = LSTJAHR * 100;
            this.UPANTEIL();
            lstlzz = anteil1;
        }

        /// <summary>
        /// zvefaktor keeps zve before values below 1 are zeroed. x is the whole-euro income per
        /// kztab share, so zve 40000 with kztab 2 gives x 20000.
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
                this.UPTAB23();
            else
                this.MST56();
        }

        /// <summary>
        /// Computes two parts from zre4vp, each capped, and their rounded-up sum vspn. MVSP then
        /// sets vsp, which vspn replaces only if larger. Both methods lower zre4vp in place, so
        /// MRE4ABZ must run again before a new pass.
        /// </summary>
        private void UPEVP()
        {
            /*************** Vorsorgepauschale Rentenversicherung  ****************/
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
                vsp1 = Math.Floor(tbsvorv * zre4vp * 100) / 100M;
                vsp1 = Math.Floor(rvsatzan * vsp1 * 100) / 100;
            }
            /*************** Vorsorgepauschale gesetzl. Krankenvers. ***************/
            vsp2 = Math.Floor(0.12M * zre4vp * 100) / 100M;
            if (STKL == 3)
                vhb = 3000;
            else vhb = 1900;
            if (vsp2 > vhb) vsp2 = vhb;
            vspn = Math.Ceiling(vsp1 + vsp2);

            this.MVSP();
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
            if (PKV > 0)
            {
                if (STKL == 6) vsp3 = 0;
                else
                {
                    // PKPV is a monthly cent amount, so times 12 and divided by 100 gives annual
                    // euros. With PKV 2 the product of the capped base and the two rates is
                    // subtracted.
                    vsp3 = Math.Floor(PKPV * 12m) / 100;
                    if (PKV == 2)
                    {
                        vsp3 = Math.Floor((vsp3 - (zre4vp * (kvsatzag + pvsatzag))) * 100) / 100;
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
        /// For classes 5 and 6, income up to w2stkl5 is taxed through UP56 with a 42 percent rate
        /// above that, and 45 percent above w3stkl5. Below w2stkl5, the UP56 result is compared
        /// with UP56 at w1stkl5 plus 42 percent of the excess, and the lower value is kept.
        /// </summary>
        private void MST56()
        {
            zzx = x;
            if (zzx > w2stkl5)
            {
                zx = w2stkl5;
                this.UP56();
                if (zzx > w3stkl5)
                {
                    st = Math.Floor(st + (w3stkl5 - w2stkl5) * 0.42M);
                    st = Math.Floor(st + (zzx - w3stkl5) * 0.45M);
                }
                else
                {
                    st = st + (zzx - w2stkl5) * 0.42M;
                    st = Math.Floor(st);
                }
            }
            else
            {
                zx = zzx;
                this.UP56();
                if (zzx > w1stkl5)
                {
                    vergl = st;
                    zx = w1stkl5;
                    this.UP56();
                    hoch = Math.Floor(st + (zzx - w1stkl5) * 0.42M);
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
        /// Takes twice the gap between the tariff at 1.25 and 0.75 times zx, with at least 14
        /// percent of zx. Example: zx 10000 gives 247 and 0, so diff is 494, mist 1400 and st 1400.
        /// </summary>
        private void UP56()
        {
            x = Math.Floor((zx * 1.25M) * 100) / 100;
            this.UPTAB23();
            st1 = st;
            x = Math.Floor(zx * 0.75M * 100) / 100;
            this.UPTAB23();
            st2 = st;
            diff = (st1 - st2) * 2;
            mist = Math.Floor(zx * 0.14M);
            if (mist > diff)
            {
                st = mist;
            }
            else
            {
                st = diff;
            }
        }

        private void MSOLZ()
        {
            // This multiplies the field itself, and MSOLZSTS and MVMT later compare against the
            // scaled value.
            solzfrei = solzfrei * kztab;
            if (jbmg > solzfrei)
            {
                // The result is the lower of 5.5 percent of jbmg and 11.9 percent of the excess
                // over solzfrei. Example: jbmg 20000 and solzfrei 17543 give 1100 and 292.38, so
                // 292.38 is kept.
                solzj = jbmg * 0.055M;
                solzj = Math.Floor(solzj * 100) / 100;
                solzmin = (jbmg - solzfrei) * 0.119M;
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
        /// Divides an annual cent amount jw into one period and floors it. Example: 120000 gives
        /// 10000 for LZZ 2 and 2333 for LZZ 3. For an LZZ outside 1 to 4, anteil1 keeps its
        /// previous value.
        /// </summary>
        private void UPANTEIL()
        {
            if (LZZ == 1)
            {
                anteil1 = jw;
            }
            else if (LZZ == 2)
            {
                anteil1 = jw / 12;
                anteil1 = Math.Floor(anteil1);
            }
            else if (LZZ == 3)
            {
                anteil1 = jw * 7 / 360;
                anteil1 = Math.Floor(anteil1);

            }
            else if (LZZ == 4)
            {
                anteil1 = jw / 360;
                anteil1 = Math.Floor(anteil1);
            }
        }

        /* Sonderberechnung */

        private void MSONST()
        {

            // Special payments are computed on a yearly basis, so lzz is set to 1 and a zero ZMVB
            // is treated as 12 months. LST restores both afterwards.
            this.lzz_temp = this.LZZ;
            this.lzz = 1;
            this.zmvb_temp = this.zmvb;
            if (ZMVB == 0) zmvb = 12;
            if (SONSTB == 0M && MBV == 0M)
            {
                vkvsonst = 0;
                lstso = 0;
                sts = 0;
                solzs = 0;
                bks = 0;
            }
            else
            {
                // MOSONST gives the tax without the special payment in lstoso, then the annual
                // amounts are rebuilt including SONSTB and VBS. The difference of the two taxes is
                // scaled by F and floored to whole euros in cents. Example: 500000 minus 420000
                // with F 1 gives 80000.
                this.MOSONST();
                this.UPVKV();
                vkvsonst = vkv;
                zre4j = Math.Floor(JRE4 + SONSTB) / 100;
                zvbezj = Math.Floor(JVBEZ + VBS) / 100;
                vbezbso = STERBE;
                this.MRE4SONST();
                this.MLSTJAHR();
                wvfrbm = (zve - gfb) * 100;
                if (wvfrbm < 0) wvfrbm = 0;
                this.UPVKV();
                vkvsonst = vkv - VKVSONST;
                lstso = st * 100;
                sts = Math.Floor(((lstso - lstoso) * F) / 100) * 100;
                this.STSMIN();
            }
        }

        /// <summary>
        /// A negative difference is set to 0. If MBV is set, the difference is first subtracted
        /// from the period tax, surcharge and bk, each kept at 0 or more.
        /// </summary>
        private void STSMIN()
        {
            if (STS < 0)
            {
                if (MBV != 0M)
                {
                    lstlzz = lstlzz + sts;
                    if (lstlzz < 0) lstlzz = 0;
                    solzlzz = Math.Floor(solzlzz + sts * 0.055M);
                    if (solzlzz < 0) solzlzz = 0;
                    bk = bk + sts;
                    if (bk < 0) bk = 0;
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
        /// The tariff is rerun on zve, after kfb is subtracted when zkf is positive, to test the
        /// annual base against the scaled solzfrei. Only if the base is above it is 5.5 percent of
        /// sts charged, floored.
        /// </summary>
        private void MSOLZSTS()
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
            if (stkl < 5)
            {
                this.UPTAB23();
            }
            else
            {
                this.MST56();
            }
            solzsbmg = st * f;
            solzsbmg = Math.Floor(solzsbmg);
            if (solzsbmg > solzfrei)
            {
                solzs = sts * 0.055M;
                solzs = Math.Floor(solzs);
            }
            else solzs = 0;
        }

        /// <summary>
        /// lst1 is the tax before the multi-year amounts, reusing lstso when it is non-zero. lst3
        /// is computed with the amounts taxed in full (kennvmt 2). lst2 is computed with the fifth
        /// rule (kennvmt 1). stv is the lower of the two increases over lst1, scaled by F and
        /// floored to whole euros.
        /// </summary>
        private void MVMT()
        {

            if (VKAPA < 0)
            {
                vkapa = 0;
            }
            if (VMT + VKAPA > 0)
            {
                if (lstso == 0)
                {
                    this.MOSONST();
                    lst1 = lstoso;
                }
                else lst1 = lstso;

                vbezbso = STERBE + VKAPA;
                zre4j = Math.Floor(JRE4 + SONSTB + VMT + VKAPA) / 100;
                zvbezj = Math.Floor(JVBEZ + VBS + VKAPA) / 100;
                kennvmt = 2;
                this.MRE4SONST();
                this.MLSTJAHR();
                lst3 = st * 100;
                this.MRE4ABZ();
                // The second pass removes both JRE4ENT and SONSTENT from the restored base before
                // the fifth-rule run.
                zre4vp = zre4vp - JRE4ENT / 100 - SONSTENT / 100;
                kennvmt = 1;
                this.MLSTJAHR();
                lst2 = st * 100;
                stv = lst2 - lst1;
                lst3 = lst3 - lst1;
                if (lst3 < STV) stv = lst3;
                if (STV < 0)
                {
                    stv = 0;
                }
                else
                {
                    stv = STV * F;

                    stv = Math.Floor(STV / 100) * 100;
                }
                // The surcharge test adds this tax in euros to the regular base jbmg.
                solzvbmg = stv / 100 + jbmg;
                if (solzvbmg > solzfrei)
                {
                    solzv = stv * 0.055M;
                    solzv = Math.Floor(solzv);
                }
                else
                    solzv = 0;
                if (R > 0)
                {
                    bkv = STV;
                }
                else bkv = 0;
            }
            else
            {
                stv = 0;
                solzv = 0;
                bkv = 0;
            }
        }

        /* Lohnsteuer ohne sonstige Bezüge */
        private void MOSONST()
        {
            zre4j = jre4 / 100;
            zvbezj = jvbez / 100;
            jlfreib = jfreib / 100;
            jlhinzu = jhinzu / 100;
            this.MRE4();
            this.MRE4ABZ();
            zre4vp = zre4vp - jre4ent / 100;
            this.MZTABFB();
            vfrbs1 = (anp + fvb + fvbz) * 100;
            this.MLSTJAHR();
            wvfrbo = (zve - gfb) * 100;
            if (wvfrbo < 0) wvfrbo = 0;
            lstoso = st * 100;
        }

        /// <summary>
        /// Repeats the allowance steps but substitutes fvbso and fvbzso, which include vbezbso. It
        /// adds mbv back into zre4vp, and vfrbs2 is the allowance increase over vfrbs1.
        /// </summary>
        private void MRE4SONST()
        {
            this.MRE4();
            fvb = fvbso;
            this.MRE4ABZ();
            zre4vp = zre4vp + mbv / 100 - JRE4ENT / 100 - SONSTENT / 100;
            fvbz = fvbzso;
            this.MZTABFB();
            vfrbs2 = (anp + fvb + fvbz) * 100 - vfrbs1;
        }

        /// <summary>
        /// A piecewise annual tariff on whole-euro x. The first zone rounds y down to six decimals.
        /// Example: x 20000 gives y 0.4001, rw 2474.055259, and st = floor(989.8695 + 966.53) =
        /// 1956.
        /// </summary>
        private void UPTAB23()
        {
            /* Einkommensteuertarif § 32a EStG */
            if (x < gfb + 1)
            {
                st = 0;
            }
            else if (x < 16000M)
            {
                y = (x - gfb) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                rw = y * 979.18M;
                rw = rw + 1400;
                st = Math.Floor(rw * y);
            }
            else if (x < 62810)
            {
                y = (x - 15999) / 10000M;
                y = Math.Floor(y * 1000000) / 1000000;
                rw = y * 192.59M;
                rw = rw + 2397;
                rw = rw * y;
                st = Math.Floor(rw + 966.53M);
            }
            else if (x < 277826)
            {
                st = Math.Floor(x * 0.42M - 9972.98M);
            }
            else
            {
                st = Math.Floor(x * 0.45M - 1830773M / 100);
            }
            // This undoes the division by kztab in UPMLST.
            st = st * kztab;
        }
    } // Ende Klasse PAP2023
} // Ende Namespace
