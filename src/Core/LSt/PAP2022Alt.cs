/*
 * Computes the tax for one pay period from a PAPEingabe, along with a 5.5 % surcharge, a bk base,
 * extra tax on one-off payments (sts) and extra tax on the amounts in VMT and VKAPA (stv). LST
 * copies the inputs into fields and then runs a fixed chain of stages. MRE4JL annualizes the
 * period amounts, MRE4, MRE4ALTE and MRE4ABZ take off allowances, MBERECH taxes the regular wage,
 * and MSONST and MVMT recompute with the extra amounts. The stages pass results only through
 * shared fields such as zre4j, zre4vp, zve, st and fvb, so each stage depends on what the stage
 * before it left there. Money inputs and period results are in cents, while annual working figures
 * are in euros.
 */
namespace KompaktRechner.Core.LSt
{
    /// <summary>
    /// Each working value lives in a field rather than a local, so helpers called in a different
    /// order would read stale values left by earlier steps.
    /// </summary>
    public sealed class PAP2022Alt : PAP
    {
        /// <summary>
        /// param is only copied from and not kept; the calculation afterwards works solely on these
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
        /// Stage order matters: MPARA must set rates and thresholds before any tax step, and MRE4JL
        /// must fill zre4j and zvbezj before MRE4 reads them.
        /// </summary>
        public override void LST()
        {
            this.InternClear();
            this.MPARA();
            this.MRE4JL();
            // MRE4 reads vbezbso and MRE4ABZ reads kennvmt, so both are zeroed here; MSONST and
            // MVMT set them to other values later.
            this.vbezbso = 0;
            this.kennvmt = 0;
            this.MRE4();
            this.MRE4ABZ();
            this.MBERECH();
            // MSONST switches lzz to 1 and may set zmvb to 12, and MVMT runs under those values
            // too; the two lines after MVMT put back the values saved in lzz_temp and zmvb_temp.
            this.MSONST();
            this.MVMT();
            this.lzz = this.lzz_temp;
            this.zmvb = this.zmvb_temp;
        }

        /// <summary>
        /// Builds five tables indexed 1 to 36, with index 0 unused. MRE4 reads tab1 to tab3 at j,
        /// and MRE4ALTE reads tab4 and tab5 at k. Every table reaches 0 at index 36, and tab4 ends
        /// up equal to tab1 at each index.
        /// </summary>
        protected override void ParameterVersorgungsfreibetrag()
        {
            tab1 = new decimal[37];
            tab2 = new decimal[37];
            tab3 = new decimal[37];
            tab4 = new decimal[37];
            tab5 = new decimal[37];
            tab1[1] = 0.4m;
            tab2[1] = 3000m;
            tab3[1] = 900m;
            tab4[1] = 0.4m;
            tab5[1] = 1900m;
            // Indexes 2 to 16 fall by a full step. For example, tab2 goes 3000, 2880 and so on to
            // 3000 - 15*120 = 1200 at index 16, and tab3 reaches 900 - 15*36 = 360.
            for (int i = 2; i <= 16; i++)
            {
                tab1[i] = tab1[i - 1] - 0.016m;
                tab2[i] = tab2[i - 1] - 120m;
                tab3[i] = tab3[i - 1] - 36m;
                tab4[i] = tab1[i - 1] - 0.016m;
                tab5[i] = tab5[i - 1] - 76m;
            }
            // Indexes 17 to 36 fall by half a step over 20 entries. For example, tab2 goes from
            // 1200 - 20*60 to 0, and tab5 goes from 760 - 20*38 to 0.
            for (int i = 17; i <= 36; i++)
            {
                tab1[i] = tab1[i - 1] - 0.008m;
                tab2[i] = tab2[i - 1] - 60m;
                tab3[i] = tab3[i - 1] - 18m;
                tab4[i] = tab1[i - 1] - 0.008m;
                tab5[i] = tab5[i - 1] - 38m;
                tab1[24] = 0.096m;
                tab4[24] = 0.096m;
            }
        }

        private void MPARA()
        {
            // Only a KRV of 0 or 1 sets bbgrv, rvsatzan and tbsvorv. For larger KRV, UPEVP sets
            // vsp1 to 0 without reading them.
            if (this.KRV < 2)
            {
                if (this.KRV == 0)
                {
                    this.bbgrv = 84600m;
                }
                else
                {
                    this.bbgrv = 81000m;
                }
                this.rvsatzan = 0.093m;
                this.tbsvorv = 0.88m;
            }
            this.bbgkvpv = 58050m;
            // kvz is read as a percentage, and half of it is added to 0.07. For example, kvz = 1.3
            // gives 0.0065 + 0.07 = 0.0765.
            this.kvsatzan = this.kvz / 2m / 100 + 0.07m;
            this.kvsatzag = 0.0765m;
            if (this.PVS == 1)
            {
                this.pvsatzan = 0.02025m;
                this.pvsatzag = 0.01025m;
            }
            else
            {
                this.pvsatzan = 0.01525m;
                this.pvsatzag = 0.01525m;
            }

            // The PVZ increment is added on top of whichever pair the PVS branch chose.
            if (this.PVZ == 1)
            {
                this.pvsatzan = this.pvsatzan + 0.0035m;
            }
            // The three w values are the breakpoints MST56 uses for classes 5 and 6. gfb is the
            // zero-tax limit in UPTAB22, and solzfrei is the surcharge threshold in MSOLZ.
            this.w1stkl5 = 11480m;
            this.w2stkl5 = 29298m;
            this.w3stkl5 = 222260m;
            this.gfb = 9984m;
            this.solzfrei = 16956m;
        }

        /// <summary>
        /// Turns period amounts in cents into annual euros according to LZZ: 1 is already annual, 2
        /// is times 12, 3 is times 360/7 floored to the cent, and any other value is times 360. For
        /// example, a weekly RE4 of 70000 gives floor(3600000)/100 = 36000.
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
            else if (this.LZZ == 2)
            {
                this.zre4j = this.RE4 * 12 / 100;
                this.zvbezj = this.VBEZ * 12 / 100;
                this.jlfreib = this.LZZFREIB * 12 / 100;
                this.jlhinzu = this.LZZHINZU * 12 / 100;
            }
            else if (this.LZZ == 3)
            {
                this.zre4j = System.Math.Floor(this.RE4 * 360 / 7) / 100;
                this.zvbezj = System.Math.Floor(this.VBEZ * 360 / 7) / 100;
                this.jlfreib = System.Math.Floor(this.LZZFREIB * 360 / 7) / 100;
                this.jlhinzu = System.Math.Floor(this.LZZHINZU * 360 / 7) / 100;
            }
            else
            {
                this.zre4j = this.RE4 * 360 / 100;
                this.zvbezj = this.VBEZ * 360 / 100;
                this.jlfreib = this.LZZFREIB * 360 / 100;
                this.jlhinzu = this.LZZHINZU * 360 / 100;
            }
            // With AF = 0 the factor is forced to 1, so an F supplied from the input only scales
            // the tax when AF is set.
            if (this.AF == 0)
            {
                this.f = 1m; /* INITIALISIERUNG FAKTOR AUF 1          */
            }
        }

        /// <summary>
        /// Derives fvb and fvbz, the amounts taken off zvbezj, and also fvbso and fvbzso, which
        /// additionally cover vbezbso. With no zvbezj, all four are zero.
        /// </summary>
        private void MRE4()
        {
            if (this.zvbezj == 0)
            {
                this.fvbz = 0m;
                this.fvb = 0m;
                this.fvbzso = 0m;
                this.fvbso = 0m;
            }
            else
            {
                // j is 1 before 2006 and VJAHR - 2004 up to 2039 (2006 gives 2, 2039 gives 35),
                // then stays at 36, keeping it inside the table range.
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
                // With LZZ = 1, the caps are prorated by ZMVB months. For example, j = 1 and ZMVB
                // = 6 give hfvb = 3000/12*6 = 1500 and fvbz = ceil(900/12*6) = 450.
                if (this.LZZ == 1)
                {
                    this.vbezb = this.VBEZM * this.ZMVB + this.VBEZS;
                    this.hfvb = this.tab2[this.j] / 12 * this.ZMVB;
                    this.fvbz = System.Math.Ceiling(this.tab3[this.j] / 12 * this.ZMVB);
                }
                else
                {
                    this.vbezb = this.VBEZM * 12 + this.VBEZS;
                    this.hfvb = this.tab2[this.j];
                    this.fvbz = this.tab3[this.j];
                }
                // vbezb is in cents, so dividing by 100 gives euros. For example, VBEZM = 100000
                // over 12 months gives 1200000 * 0.4 / 100 = 4800, which is capped to hfvb = 3000
                // at j = 1 and then to zvbezj.
                this.fvb = System.Math.Ceiling(this.vbezb * this.tab1[this.j] / 100);
                if (this.fvb > this.hfvb)
                {
                    this.fvb = this.hfvb;
                }
                if (this.fvb > this.zvbezj)
                {
                    this.fvb = this.zvbezj;
                }
                // The one-off variant adds the vbezbso share but is capped by the full, unprorated
                // tab2 value.
                this.fvbso = System.Math.Ceiling(this.fvb +
                    this.vbezbso * this.tab1[this.j] / 100);
                if (this.fvbso > this.tab2[this.j])
                {
                    this.fvbso = this.tab2[this.j];
                }
                // fvbzso may not exceed what remains of vbezb + vbezbso after fvbso, and it may
                // not exceed tab3[j].
                this.hfvbzso = (this.vbezb + this.vbezbso) / 100 - this.fvbso;
                this.fvbzso = System.Math.Ceiling(this.fvbz + this.vbezbso / 100);
                if (this.fvbzso > this.hfvbzso)
                {
                    this.fvbzso = System.Math.Ceiling(this.hfvbzso);
                }
                if (this.fvbzso > this.tab3[this.j])
                {
                    this.fvbzso = this.tab3[this.j];
                }
                // fvbz is likewise limited to what remains of vbezb after fvb.
                this.hfvbz = this.vbezb / 100 - this.fvb;
                if (this.fvbz > this.hfvbz)
                {
                    this.fvbz = System.Math.Ceiling(this.hfvbz);
                }
            }
            // Runs on both branches, so alte is refreshed even when zvbezj is zero.
            this.MRE4ALTE();
        }

        private void MRE4ALTE()
        {
            // With ALTER1 = 0 there is no alte deduction, and k, bmg and hbalte keep their
            // previous values.
            if (this.ALTER1 == 0)
            {
                this.alte = 0;
                return;
            }

            // k follows the same year-to-index rule as j in MRE4, but uses AJAHR.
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
            // Only the part of zre4j outside zvbezj counts. For example, k = 1 and bmg = 40000
            // give 16000, which is capped to tab5[1] = 1900.
            this.bmg = this.zre4j - this.zvbezj;
            this.alte = System.Math.Ceiling(this.bmg * this.tab4[this.k]);
            this.hbalte = this.tab5[this.k];
            if (this.alte > this.hbalte)
            {
                this.alte = this.hbalte;
            }
        }

        private void MRE4ABZ()
        {
            // Deductions can exceed the wage, so zre4 is floored at 0 below.
            this.zre4 = this.zre4j - this.FVB - this.ALTE - this.jlfreib + this.jlhinzu;
            if (this.zre4 < 0m)
            {
                this.zre4 = 0m;
            }
            // zre4vp is rebuilt from zre4j on every call. This undoes the caps that UPEVP and MVSP
            // apply to it in place, which is why MBERECH calls this method again before its second
            // MLSTJAHR.
            this.zre4vp = this.zre4j;
            if (this.kennvmt == 2)
            {
                this.zre4vp = this.zre4vp - this.ENTSCH / 100;
            }
            this.zvbez = this.zvbezj - this.FVB;
            if (this.zvbez < 0m)
            {
                this.zvbez = 0m;
            }
        }

        /// <summary>
        /// Taxes the regular annual wage, then converts the tax and vkv to the pay period. jbmg is
        /// recomputed with kfb added to ztabfb when zkf is positive; jbmg, not lstjahr, is the base
        /// for the surcharge and for bk.
        /// </summary>
        private void MBERECH()
        {
            this.MZTABFB();
            this.vfrb = (this.anp + this.fvb + this.fvbz) * 100;
            this.MLSTJAHR();
            // wvfrb is the part of zve above gfb in cents, floored at 0.
            this.wvfrb = (this.zve - this.gfb) * 100;
            if (this.wvfrb < 0m)
            {
                this.wvfrb = 0m;
            }
            this.lstjahr = System.Math.Floor(this.st * this.f);
            this.UPLSTLZZ();
            this.UPVKVLZZ();
            if (this.zkf > 0m)
            {
                // MRE4ABZ resets zre4vp, which was capped during the first MLSTJAHR, before the
                // tax is recomputed with the higher ztabfb.
                this.ztabfb = this.ztabfb + this.kfb;
                this.MRE4ABZ();
                this.MLSTJAHR();
                this.jbmg = System.Math.Floor(this.st * this.f);
            }
            else
            {
                this.jbmg = this.lstjahr;
            }
            this.MSOLZ();
        }
        /// <summary>
        /// anp collects a pension-part amount of up to 102 and a wage-part amount of up to 1000,
        /// and only for stkl below 6. For example, zre4 = 30000 with zvbez = 0 gives anp = 1000.
        /// </summary>
        private void MZTABFB()
        {
            this.anp = 0m;
            // fvbz is clamped to zvbez before it is used both for anp and in ztabfb.
            if (this.zvbez >= 0 && this.zvbez < this.fvbz)
            {
                this.fvbz = this.zvbez;
            }
            if (this.stkl < 6)
            {
                if (this.zvbez > 0)
                {
                    if (this.zvbez - this.FVBZ < 102)
                    {
                        this.anp = System.Math.Ceiling(this.zvbez - this.FVBZ);
                    }
                    else
                    {
                        this.anp = 102m;
                    }
                }
            }
            else
            {
                this.fvbz = 0m;
                this.fvbzso = 0m;
            }
            if (this.stkl < 6 && this.zre4 > this.zvbez)
            {
                if (this.zre4 - this.zvbez < 1000)
                {
                    this.anp = System.Math.Ceiling(this.anp + this.zre4 - this.zvbez);
                }
                else
                {
                    this.anp = this.anp + 1000;
                }
            }
            // kztab is 2 only for class 3. UPMLST divides x by it, UPTAB22 multiplies st by it,
            // and MSOLZ multiplies solzfrei by it.
            this.kztab = 1;
            // efa is assigned only for class 2 and sap is not assigned for class 6, so those cases
            // keep whatever the fields already hold. kfb is zkf times 8388, or times 4194 in class
            // 4; for example, zkf = 1.5 in class 1 gives 12582.
            switch (this.stkl)
            {
                case 1:
                    this.sap = 36;
                    this.kfb = this.zkf * 8388;
                    break;
                case 2:
                    this.efa = 4008m;
                    this.sap = 36;
                    this.kfb = this.zkf * 8388;
                    break;
                case 3:
                    this.kztab = 2;
                    this.sap = 36;
                    this.kfb = this.zkf * 8388;
                    break;
                case 4:
                    this.sap = 36;
                    this.kfb = this.zkf * 4194;
                    break;
                case 5:
                    this.sap = 36;
                    this.kfb = 0m;
                    break;
                case 6:
                    this.kfb = 0m;
                    break;
            }
            this.ztabfb = this.efa + this.anp + this.sap + this.fvbz;
        }
        /// <summary>
        /// UPEVP first sets vsp, then zve is zre4 minus ztabfb and vsp, floored to the cent. With
        /// kennvmt = 1, vmt and VKAPA are taxed by the one-fifth method instead.
        /// </summary>
        private void MLSTJAHR()
        {
            this.UPEVP();
            if (this.kennvmt != 1)
            {
                this.zve = this.zre4 - this.ztabfb - this.vsp;
                this.zve = System.Math.Floor(this.zve * 100) / 100;
                this.UPMLST();
                return;
            }
            /* fuer zve-Berechnung mit sonstigen Bezuegen: auf Cent abgerundeten Jahresarbeits-
            lohn zve bilden */
            this.zve = this.zre4 - this.ztabfb - this.vsp - this.vmt / 100 -
                this.VKAPA / 100;
            this.zve = System.Math.Floor(this.zve * 100) / 100;
            if (this.zve < 0)
            {
                // When the base without the extras is negative, the whole of base plus extras is
                // divided by 5, taxed, and the tax is multiplied by 5.
                this.zve = (this.zve + this.vmt / 100 + this.VKAPA / 100) / 5;

                this.zve = System.Math.Floor(this.zve * 100) / 100;
                this.UPMLST();
                this.st = this.st * 5;
            }
            else
            {
                this.UPMLST();
                this.stovmt = this.st;

                // (VMT + VKAPA) / 500 is the extra amount in euros divided by 5. For example, if
                // the base tax is 5000 and the base plus one fifth gives 5600, st becomes 600*5 +
                // 5000 = 8000.
                this.zve = this.zve + (this.VMT + this.VKAPA) / 500;
                this.zve = System.Math.Floor(this.zve * 100) / 100;
                this.UPMLST();
                this.st = (this.st - this.stovmt) * 5 + this.stovmt;
            }
        }

        private void UPVKVLZZ()
        {
            this.UPVKV();
            this.jw = this.vkv;
            this.UPANTEIL();
            this.vkvlzz = this.anteil1;
        }

        /// <summary>
        /// Reads vsp2 and vsp3 as left by the most recent UPEVP and MVSP. With PKV positive it
        /// takes the larger of the two in cents; otherwise it uses 0.
        /// </summary>
        private void UPVKV()
        {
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
                this.vkv = 0m;
            }
        }

        /// <summary>
        /// Converts the annual tax in euros to a period amount in cents through UPANTEIL.
        /// </summary>
        private void UPLSTLZZ()
        {
            this.jw = this.LSTJAHR * 100;
            this.UPANTEIL();
            this.lstlzz = this.anteil1;
        }

        private void UPMLST()
        {
            // zvefaktor keeps zve before the under-1 case sets it to 0. x is whole euros per kztab
            // share; for example, class 3 with zve = 40000 gives x = 20000.
            this.zvefaktor = this.zve;
            if (this.zve < 1)
            {
                this.zve = 0m;
                this.x = 0m;
            }
            else
            {
                this.x = System.Math.Floor(this.zve / this.kztab);
            }
            // Classes below 5 use the tariff directly, and classes 5 and 6 go through MST56.
            if (this.STKL < 5)
            {
                this.UPTAB22();
            }
            else
            {
                this.MST56();
            }
        }

        private void UPEVP()
        {
            if (this.KRV > 1)     /* SV-PFL. KEINE RV-BEITR. */
            {
                this.vsp1 = 0m;
            }
            else
            {
                // zre4vp is capped in place, and MVSP caps it again at bbgkvpv. For example,
                // zre4vp = 40000 gives vsp1 = floor(0.88*40000) = 35200, then 35200 * 0.093 =
                // 3273.60.
                if (this.zre4vp > this.bbgrv)
                {
                    this.zre4vp = this.bbgrv;
                }
                this.vsp1 = System.Math.Floor(this.tbsvorv * this.zre4vp * 100) / 100;
                this.vsp1 = System.Math.Floor(this.rvsatzan * this.vsp1 * 100) / 100;
            }
            // 12 % of zre4vp is capped by vhb. For example, 4800 is capped to 1900 outside class
            // 3, so vspn = ceil(3273.60 + 1900) = 5174.
            this.vsp2 = System.Math.Floor(0.12m * this.zre4vp * 100) / 100;
            if (this.STKL == 3)
            {
                this.vhb = 3000m;
            }
            else
            {
                this.vhb = 1900m;
            }
            if (this.vsp2 > this.vhb)
            {
                this.vsp2 = this.vhb;
            }
            this.vspn = System.Math.Ceiling(this.vsp1 + this.vsp2);
            this.MVSP();
            // The larger of vspn and the vsp computed by MVSP wins. In the running example, MVSP
            // gives 6944, so vsp stays 6944.
            if (this.vspn > this.VSP)
            {
                this.vsp = this.vspn;
            }
        }
        /// <summary>
        /// With PKV positive, PKPV is a monthly amount in cents, scaled here to annual euros. PKV =
        /// 2 then subtracts the kvsatzag and pvsatzag share of zre4vp. Class 6 gets no vsp3.
        /// </summary>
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
                    this.vsp3 = System.Math.Floor(this.PKPV * 12) / 100;
                    if (this.PKV == 2)
                    {
                        this.vsp3 = System.Math.Floor((this.vsp3 -
                            this.zre4vp * (this.kvsatzag + this.pvsatzag)) * 100) / 100;
                    }
                }
            }
            else
            {
                // For example, zre4vp = 40000 with kvsatzan 0.0765 and pvsatzan 0.01525 gives
                // 3670, so vsp = ceil(3670 + 3273.60) = 6944.
                this.vsp3 = System.Math.Floor(this.zre4vp * (this.kvsatzan + this.pvsatzan) * 100) / 100;
            }
            this.vsp = System.Math.Ceiling(this.vsp3 + this.vsp1);
        }

        /// <summary>
        /// Handles classes 5 and 6. Above w2stkl5, UP56 is taken at w2stkl5, then 42 % is added up
        /// to w3stkl5 and 45 % beyond, flooring after each step. Below w2stkl5, UP56 at x is
        /// compared with UP56 at w1stkl5 plus 42 % of the excess, and the smaller result is kept.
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
                    this.st = this.st + (this.w3stkl5 - this.w2stkl5) * 0.42m;
                    this.st = System.Math.Floor(this.st);
                    this.st = this.st + (this.zzx - this.w3stkl5) * 0.45m;
                    this.st = System.Math.Floor(this.st);
                }
                else
                {
                    this.st = this.st + (this.zzx - this.w2stkl5) * 0.42m;
                    this.st = System.Math.Floor(this.st);
                }
            }
            else
            {
                this.zx = this.zzx;
                this.UP56();
                if (this.zzx > this.w1stkl5)
                {
                    this.vergl = this.st;
                    this.zx = this.w1stkl5;
                    this.UP56();
                    this.hoch = this.st + (this.zzx - this.w1stkl5) * 0.42m;
                    this.hoch = System.Math.Floor(this.hoch);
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
        /// Doubles the gap between the tariff at 1.25 and 0.75 times zx, but takes at least 14 % of
        /// zx. This overwrites x, which is why MST56 keeps the input in zzx.
        /// </summary>
        private void UP56()
        {
            this.x = System.Math.Floor(this.zx * 1.25m * 100) / 100;
            this.UPTAB22();
            this.st1 = this.st;
            this.x = System.Math.Floor(this.zx * 0.75m * 100) / 100;
            this.UPTAB22();
            this.st2 = this.st;
            this.diff = (this.st1 - this.st2) * 2;
            this.mist = System.Math.Floor(this.zx * 0.14m);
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
            // solzfrei is scaled in place and is not restored, so MSOLZSTS and MVMT later compare
            // against the value already multiplied by kztab.
            this.solzfrei = this.solzfrei * this.kztab;
            if (this.jbmg > this.solzfrei)
            {
                this.solzj = this.jbmg * 0.055m;
                this.solzj = System.Math.Floor(this.solzj * 100) / 100;
                // The surcharge is the smaller of 5.5 % of jbmg and 11.9 % of the excess over
                // solzfrei. For example, solzfrei = 16956 and jbmg = 18000 give 990 against 1044 *
                // 0.119 = 124.23, so 124.23 is used.
                this.solzmin = (this.jbmg - this.solzfrei) * 0.119m;
                this.solzmin = System.Math.Floor(this.solzmin * 100) / 100;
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
            if (this.R > 0)
            {
                this.jw = this.jbmg * 100;
                this.UPANTEIL();
                this.bk = this.anteil1;
            }
            else
            {
                this.bk = 0m;
            }
        }
        /// <summary>
        /// Splits an annual cent amount jw into the pay period, flooring the result. For example,
        /// jw = 120000 with LZZ = 2 gives 10000. An LZZ outside 1 to 4 leaves anteil1 unchanged.
        /// </summary>
        private void UPANTEIL()
        {
            if (this.LZZ == 1)
            {
                this.anteil1 = this.jw;
            }
            else if (this.LZZ == 2)
            {
                this.anteil1 = this.jw / 12;
                this.anteil1 = System.Math.Floor(this.anteil1);
            }
            else if (this.LZZ == 3)
            {
                this.anteil1 = this.jw * 7 / 360;
                this.anteil1 = System.Math.Floor(this.anteil1);
            }
            else if (this.LZZ == 4)
            {
                this.anteil1 = this.jw / 360;
                this.anteil1 = System.Math.Floor(this.anteil1);
            }
        }
        private void MSONST()
        {
            // lzz is set to 1 so that MRE4 treats ZMVB as months and UPANTEIL returns annual
            // amounts. A ZMVB of 0 is treated as 12.
            this.lzz_temp = this.LZZ;
            this.lzz = 1;
            this.zmvb_temp = this.zmvb;
            if (this.ZMVB == 0)
            {
                this.zmvb = 12;
            }

            if (this.SONSTB == 0 && this.MBV == 0)
            {
                this.vkvsonst = 0m;
                this.lstso = 0m;
                this.sts = 0m;
                this.solzs = 0m;
                this.bks = 0m;
                return;
            }
            // MOSONST supplies lstoso, the tax without one-off payments, and UPVKV records vkv at
            // that point. The later difference vkv - VKVSONST reads this value through the
            // uppercase member.
            this.MOSONST();
            this.UPVKV();
            this.vkvsonst = this.vkv;
            this.zre4j = (System.Math.Floor(this.JRE4 + this.SONSTB)) / 100;
            this.zvbezj = (System.Math.Floor(this.JVBEZ + this.VBS)) / 100;
            this.vbezbso = this.STERBE;
            this.MRE4SONST();
            this.MLSTJAHR();
            this.wvfrbm = (this.zve - this.gfb) * 100;
            if (this.wvfrbm < 0m)
            {
                this.wvfrbm = 0m;
            }
            this.UPVKV();
            this.vkvsonst = this.vkv - this.VKVSONST;
            this.lstso = this.st * 100;
            // Rounds the extra tax down to whole euros, kept in cents. For example, lstso =
            // 812345, lstoso = 700000 and F = 1 give floor(1123.45) * 100 = 112300.
            this.sts = (System.Math.Floor((this.lstso - this.lstoso) * this.F / 100)) * 100;
            this.STSMIN();
        }

        private void STSMIN()
        {
            // A negative sts with MBV set is passed on as a reduction to lstlzz, solzlzz and bk,
            // each floored at 0. In every negative case, sts and solzs end up 0.
            if (this.STS < 0)
            {
                if (this.MBV != 0)
                {
                    this.lstlzz = this.lstlzz + this.sts;
                    if (this.lstlzz < 0)
                    {
                        this.lstlzz = 0;
                    }
                    this.solzlzz = System.Math.Floor(this.solzlzz +
                        this.sts * 0.055m);
                    if (this.solzlzz < 0)
                    {
                        this.solzlzz = 0;
                    }

                    this.bk = this.bk + this.sts;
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
                this.MSOLZSTS();
            }
            if (this.R > 0)
            {
                this.bks = this.sts;
            }
            else
            {
                this.bks = 0m;
            }
        }
        /// <summary>
        /// zve and kfb come from the last MLSTJAHR and MZTABFB inside MSONST, and the tariff result
        /// is compared with the already scaled solzfrei. The surcharge is then 5.5 % of sts,
        /// floored to the cent.
        /// </summary>
        private void MSOLZSTS()
        {
            if (this.zkf > 0)
            {
                this.solzszve = this.zve - this.kfb;
            }
            else
            {
                this.solzszve = this.zve;
            }
            if (this.solzszve < 1m)
            {
                this.solzszve = 0m;
                this.x = 0m;
            }
            else
            {
                this.x = this.solzszve / this.kztab;
                this.x = System.Math.Floor(this.x);
            }
            if (this.stkl < 5)
            {
                this.UPTAB22();
            }
            else
            {
                this.MST56();
            }
            this.solzsbmg = this.st * this.f;
            this.solzsbmg = System.Math.Floor(this.solzsbmg);
            if (this.solzsbmg > this.solzfrei)
            {
                this.solzs = this.sts * 0.055m;
                this.solzs = System.Math.Floor(this.solzs);
            }
            else
            {
                this.solzs = 0m;
            }
        }
        private void MVMT()
        {
            // Negative VKAPA is zeroed before it is used in the sums below.
            if (this.VKAPA < 0)
            {
                this.vkapa = 0m;
            }
            if (this.VMT + this.VKAPA > 0m)
            {
                // lst1 is the baseline tax, taken as lstso when MSONST produced one; otherwise
                // MOSONST is run for lstoso.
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
                this.zre4j = (System.Math.Floor(this.JRE4 + this.SONSTB + this.VMT + this.VKAPA)) / 100;
                this.zvbezj = (System.Math.Floor(this.JVBEZ + this.VBS + this.VKAPA)) / 100;
                // kennvmt = 2 taxes everything at the normal rate in lst3, and in that mode
                // MRE4ABZ also takes ENTSCH off zre4vp. kennvmt = 1 then gives the one-fifth
                // result in lst2.
                this.kennvmt = 2;
                this.MRE4SONST();
                this.MLSTJAHR();
                this.lst3 = this.st * 100;
                this.MRE4ABZ();
                this.zre4vp = this.zre4vp - this.JRE4ENT / 100 - this.SONSTENT / 100;
                this.kennvmt = 1;
                this.MLSTJAHR();
                this.lst2 = this.st * 100;
                // stv is the smaller of the two increases over lst1, zero if that is negative, and
                // otherwise scaled by F and rounded down to whole euros in cents.
                this.stv = this.lst2 - this.lst1;
                this.lst3 = this.lst3 - this.lst1;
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
                    this.stv = System.Math.Floor(this.STV / 100) * 100;
                }
                // stv is converted back to euros and added to jbmg before the threshold test.
                this.solzvbmg = this.stv / 100 + this.jbmg;
                if (this.solzvbmg > this.solzfrei)
                {
                    this.solzv = this.stv * 0.055m;
                    this.solzv = System.Math.Floor(this.solzv);
                }
                else
                {
                    this.solzv = 0m;
                }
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
        /// Computes the annual tax without one-off payments from the jre4, jvbez, jfreib and jhinzu
        /// fields. It leaves lstoso in cents and vfrbs1 for MRE4SONST to compare against.
        /// </summary>
        private void MOSONST()
        {
            this.zre4j = this.jre4 / 100;
            this.zvbezj = this.jvbez / 100;
            this.jlfreib = this.jfreib / 100;
            this.jlhinzu = this.jhinzu / 100;
            this.MRE4();
            this.MRE4ABZ();
            this.zre4vp = this.zre4vp - this.jre4ent / 100;
            this.MZTABFB();
            this.vfrbs1 = (this.anp + this.fvb + this.fvbz) * 100;
            this.MLSTJAHR();
            this.wvfrbo = (this.zve - this.gfb) * 100;
            if (this.wvfrbo < 0m)
            {
                this.wvfrbo = 0m;
            }
            this.lstoso = this.st * 100;
        }
        /// <summary>
        /// fvb and fvbz are replaced by their one-off variants between the steps, so that MRE4ABZ
        /// and MZTABFB use the larger deductions. vfrbs2 is the difference from vfrbs1 left by the
        /// earlier MOSONST run.
        /// </summary>
        private void MRE4SONST()
        {
            this.MRE4();
            this.fvb = this.fvbso;
            this.MRE4ABZ();
            this.zre4vp = this.zre4vp + this.mbv / 100 - this.JRE4ENT / 100 - this.SONSTENT / 100;
            this.fvbz = this.fvbzso;
            this.MZTABFB();
            this.vfrbs2 = (this.anp + this.fvb + this.fvbz) * 100 - this.vfrbs1;
        }

        /// <summary>
        /// Applies a piecewise tariff to x in whole euros. For example, x = 12000 gives y = 0.2016
        /// and floor((1008.70*0.2016 + 1400) * 0.2016) = 323.
        /// </summary>
        private void UPTAB22()
        {
            if (this.x < this.gfb + 1)
            {
                this.st = 0m;
            }
            else if (this.x < 14927)
            {
                this.y = (this.x - this.gfb) / 10000;
                this.y = System.Math.Floor(this.y * 1000000) / 1000000;
                this.rw = this.y * 1008.70m;
                this.rw = this.rw + 1400;
                this.st = System.Math.Floor(this.rw * this.y);
            }
            else if (this.x < 58597)
            {
                // For example, x = 20000 gives y = 0.5074, and (206.43y + 2397)y + 938.24 =
                // 2207.62, which floors to 2207.
                this.y = (this.x - 14926) / 10000;
                this.y = System.Math.Floor(this.y * 1000000) / 1000000;
                this.rw = this.y * 206.43m;
                this.rw = this.rw + 2397;
                this.rw = this.rw * this.y;
                this.st = System.Math.Floor(this.rw + 938.24m);
            }
            else if (this.x < 277826)
            {
                // For example, x = 60000 gives floor(25200 - 9267.53) = 15932.
                this.st = System.Math.Floor(this.x * 0.42m - 9267.53m);
            }
            else
            {
                this.st = System.Math.Floor(this.x * 0.45m - 17602.28m);
            }
            // Multiplying by kztab reverses the halving of x in UPMLST, so class 3 pays twice the
            // tax on half the base.
            this.st = this.st * this.kztab;
        }
    }
}
