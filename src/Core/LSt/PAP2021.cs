/*
 * Computes a yearly progressive tariff amount, its share for the pay period, a 5.5 percent
 * surcharge on it, and the extra amounts caused by SONSTB and by VMT and VKAPA, all through fields
 * shared with the base class PAP. LST(param) copies the inputs into those fields, and LST() then
 * runs the steps in a fixed order: constants, yearly amounts, table-based allowances, deductions,
 * the regular result, the SONSTB results and the VMT results. Each step reads fields written by
 * earlier ones. MRE4, MRE4ABZ, MZTABFB and MLSTJAHR are rerun with changed inputs, so reordering
 * calls changes results. Amount inputs are divided by 100 on entry, and most outputs are
 * multiplied by 100 again.
 */
using System;

namespace KompaktRechner.Core.LSt
{
	public sealed class PAP2021 : PAP
	{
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
			// The calculation reads only the fields, so all inputs must be copied before it
			// starts.
			this.LST();
		}
		public override void LST()
		{
			this.InternClear();
			this.MPARA();
			this.MRE4JL();
			// Both must be zero for the regular pass, because MRE4 folds vbezbso into the so
			// variants and MRE4ABZ and MLSTJAHR branch on kennvmt; MSONST and MVMT set them later.
			this.vbezbso = 0m;
			this.kennvmt = 0;
			this.MRE4();
			this.MRE4ABZ();
			this.MBERECH();
			this.MSONST();
			this.MVMT();
			// MSONST set lzz to 1 and may have set zmvb to 12; the saved values are put back here.
			this.lzz = this.lzz_temp;
			this.zmvb = this.zmvb_temp;
		}
		protected override void ParameterVersorgungsfreibetrag()
		{
			// Builds five tables indexed 1 to 36, which is the range MRE4 and MRE4ALTE clamp their
			// index to; index 0 stays zero. Each table falls by a fixed step per index, and the
			// step halves from index 17 on. Example: tab2 reaches 3000 - 15*120 = 1200 at index
			// 16, then 1200 - 20*60 = 0 at index 36.
			this.tab1 = new decimal[37];
			this.tab2 = new decimal[37];
			this.tab3 = new decimal[37];
			this.tab4 = new decimal[37];
			this.tab5 = new decimal[37];
			this.tab1[1] = 0.4m;
			this.tab2[1] = 3000m;
			this.tab3[1] = 900m;
			this.tab4[1] = 0.4m;
			this.tab5[1] = 1900m;
			for (int i = 2; i < 17; i++)
			{
				this.tab1[i] = this.tab1[i - 1] - 0.016m;
				this.tab2[i] = this.tab2[i - 1] - 120m;
				this.tab3[i] = this.tab3[i - 1] - 36m;
				this.tab4[i] = this.tab1[i - 1] - 0.016m;
				this.tab5[i] = this.tab5[i - 1] - 76m;
			}
			for (int i = 17; i < 37; i++)
			{
				this.tab1[i] = this.tab1[i - 1] - 0.008m;
				this.tab2[i] = this.tab2[i - 1] - 60m;
				this.tab3[i] = this.tab3[i - 1] - 18m;
				this.tab4[i] = this.tab1[i - 1] - 0.008m;
				this.tab5[i] = this.tab5[i - 1] - 38m;
				this.tab1[24] = 0.096m;
				this.tab4[24] = 0.096m;
			}
		}
		private void MPARA()
		{
			// With KRV 2 or more these rates are not set, and UPEVP then sets vsp1 to zero without
			// reading them.
			if (this.KRV < 2)
			{
				if (this.KRV == 0)
				{
					this.bbgrv = 85200m;
				}
				else
				{
					this.bbgrv = 80400m;
				}
				this.rvsatzan = 0.093m;
				this.tbsvorv = 0.84m;
			}
			this.bbgkvpv = 58050m;
			// kvz is a percentage, added at half to the fixed rate: kvz 1.3 gives 1.3/2/100 + 0.07
			// = 0.0765.
			this.kvsatzan = this.kvz / 2m / 100m + 0.07m;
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
			if (this.PVZ == 1)
			{
				this.pvsatzan += 0.0025m;
			}
			this.w1stkl5 = 11237m;
			this.w2stkl5 = 28959m;
			this.w3stkl5 = 219690m;
			this.gfb = 9744m;
			this.solzfrei = 16956m;
		}
		private void MRE4JL()
		{
			// Turns period amounts into yearly ones by LZZ: 1 as is, 2 times 12, 3 times 360/7
			// floored before scaling, any other value times 360. Example: LZZ 2 with RE4 300000
			// gives zre4j 36000, and LZZ 3 with RE4 70000 gives 3600000/100 = 36000.
			if (this.LZZ == 1)
			{
				this.zre4j = this.RE4 / 100m;
				this.zvbezj = this.VBEZ / 100m;
				this.jlfreib = this.LZZFREIB / 100m;
				this.jlhinzu = this.LZZHINZU / 100m;
			}
			else if (this.LZZ == 2)
			{
				this.zre4j = this.RE4 * 12m / 100m;
				this.zvbezj = this.VBEZ * 12m / 100m;
				this.jlfreib = this.LZZFREIB * 12m / 100m;
				this.jlhinzu = this.LZZHINZU * 12m / 100m;
			}
			else if (this.LZZ == 3)
			{
				this.zre4j = Math.Floor(this.RE4 * 360m / 7m) / 100m;
				this.zvbezj = Math.Floor(this.VBEZ * 360m / 7m) / 100m;
				this.jlfreib = Math.Floor(this.LZZFREIB * 360m / 7m) / 100m;
				this.jlhinzu = Math.Floor(this.LZZHINZU * 360m / 7m) / 100m;
			}
			else
			{
				this.zre4j = this.RE4 * 360m / 100m;
				this.zvbezj = this.VBEZ * 360m / 100m;
				this.jlfreib = this.LZZFREIB * 360m / 100m;
				this.jlhinzu = this.LZZHINZU * 360m / 100m;
			}
			// With AF 0, f becomes 1, so the later multiplications by f leave values unchanged.
			if (this.AF == 0)
			{
				this.f = 1m;
			}
		}
		private void MRE4()
		{
			// Without a yearly zvbezj, all four amounts are zero, but MRE4ALTE still runs.
			if (this.zvbezj == 0m)
			{
				this.fvbz = 0m;
				this.fvb = 0m;
				this.fvbzso = 0m;
				this.fvbso = 0m;
			}
			else
			{
				// The year selects a table index clamped to 1..36. Example: VJAHR 2010 gives j =
				// 6, where tab1 = 0.32, tab2 = 2400 and tab3 = 720.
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
				// With LZZ 1 the caps are prorated by ZMVB twelfths. Otherwise full-year table
				// values apply, and vbezb counts twelve VBEZM amounts.
				if (this.LZZ == 1)
				{
					this.vbezb = this.ZMVB * this.VBEZM + this.VBEZS;
					this.hfvb = this.tab2[this.j] / 12m * this.ZMVB;
					this.fvbz = Math.Ceiling(this.tab3[this.j] / 12m * this.ZMVB);
				}
				else
				{
					this.vbezb = 12m * this.VBEZM + this.VBEZS;
					this.hfvb = this.tab2[this.j];
					this.fvbz = this.tab3[this.j];
				}
				// fvb is the tab1 percentage of vbezb, rounded up, then capped by hfvb and by
				// zvbezj. Example with j 6: vbezb 1000000 gives 3200, which is capped to 2400.
				this.fvb = Math.Ceiling(this.vbezb * this.tab1[this.j] / 100m);
				if (this.fvb > this.hfvb)
				{
					this.fvb = this.hfvb;
				}
				if (this.fvb > this.zvbezj)
				{
					this.fvb = this.zvbezj;
				}
				// The so variants add vbezbso and are capped by the full table values. They take
				// effect only when MRE4SONST copies them into fvb and fvbz.
				this.fvbso = Math.Ceiling(this.fvb + this.vbezbso * this.tab1[this.j] / 100m);
				if (this.fvbso > this.tab2[this.j])
				{
					this.fvbso = this.tab2[this.j];
				}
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
				// fvbz may not exceed what remains of vbezb after fvb.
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
			// bmg leaves out the zvbezj part. alte is its tab4 share, rounded up and capped at
			// tab5, with k derived from AJAHR and clamped as in MRE4.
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
			// zre4 is floored at zero. zre4vp is rebuilt from zre4j on each call, so callers
			// reduce it only after calling this method.
			this.zre4 = this.zre4j - this.FVB - this.ALTE - this.jlfreib + this.jlhinzu;
			if (this.zre4 < 0m)
			{
				this.zre4 = 0m;
			}
			this.zre4vp = this.zre4j;
			if (this.kennvmt == 2)
			{
				this.zre4vp -= this.ENTSCH / 100m;
			}
			this.zvbez = this.zvbezj - this.FVB;
			if (this.zvbez < 0m)
			{
				this.zvbez = 0m;
			}
		}
		private void MBERECH()
		{
			// MZTABFB must run before its allowances are summed into vfrb and before MLSTJAHR
			// reads ztabfb.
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
			// With zkf above zero, the tariff is rerun with kfb added to ztabfb to give jbmg, the
			// base MSOLZ uses. This leaves ztabfb raised until MOSONST recomputes it through
			// MZTABFB.
			if (this.zkf > 0m)
			{
				this.ztabfb += this.kfb;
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
		private void MZTABFB()
		{
			this.anp = 0m;
			// fvbz is capped at zvbez before anp is derived from what remains of zvbez.
			if (this.zvbez >= 0m && this.zvbez < this.fvbz)
			{
				this.fvbz = this.zvbez;
			}
			// Below class 6, anp takes up to 102 from the zvbez part and up to 1000 more from the
			// rest of zre4, rounded up. Example: zre4 20500 with zvbez 0 gives anp 1000. Class 6
			// clears fvbz and fvbzso instead.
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
			// kztab is 2 only for class 3; UPMLST then halves x and UPTAB21 doubles st.
			this.kztab = 1;
			switch (this.stkl)
			{
			case 1:
				this.sap = 36m;
				this.kfb = this.zkf * 8388m;
				break;
			case 2:
				this.efa = 1908m;
				this.sap = 36m;
				this.kfb = this.zkf * 8388m;
				break;
			case 3:
				this.kztab = 2;
				this.sap = 36m;
				this.kfb = this.zkf * 8388m;
				break;
			case 4:
				this.sap = 36m;
				this.kfb = this.zkf * 4194m;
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
		private void MLSTJAHR()
		{
			this.UPEVP();
			if (this.kennvmt != 1)
			{
				// zve is zre4 less ztabfb and vsp, truncated to two decimals.
				this.zve = this.zre4 - this.ztabfb - this.vsp;
				this.zve = Math.Floor(this.zve * 100m) / 100m;
				this.UPMLST();
				return;
			}
			// kennvmt 1 spreads vmt and VKAPA over five. st is computed without them and again
			// with a fifth of them added, and the difference is multiplied by five. Example: 2000
			// without and 2300 with gives 2000 + 300*5 = 3500. If zve turns negative, a fifth of
			// the whole sum is taxed and multiplied by five.
			this.zve = this.zre4 - this.ztabfb - this.vsp - this.vmt / 100m - this.VKAPA / 100m;
			this.zve = Math.Floor(this.zve * 100m) / 100m;
			if (this.zve < 0m)
			{
				this.zve = (this.zve + this.vmt / 100m + this.VKAPA / 100m) / 5m;
				this.zve = Math.Floor(this.zve * 100m) / 100m;
				this.UPMLST();
				this.st *= 5m;
				return;
			}
			this.UPMLST();
			this.stovmt = this.st;
			this.zve += (this.VMT + this.VKAPA) / 500m;
			this.zve = Math.Floor(this.zve * 100m) / 100m;
			this.UPMLST();
			this.st = (this.st - this.stovmt) * 5m + this.stovmt;
		}
		private void UPVKVLZZ()
		{
			this.UPVKV();
			this.jw = this.vkv;
			this.UPANTEIL();
			this.vkvlzz = this.anteil1;
		}
		private void UPVKV()
		{
			// vkv is nonzero only for PKV above 0; it is the larger of vsp2 and vsp3, scaled by
			// 100.
			if (this.PKV > 0)
			{
				if (this.vsp2 > this.vsp3)
				{
					this.vkv = this.vsp2 * 100m;
					return;
				}
				this.vkv = this.vsp3 * 100m;
				return;
			}
			else
			{
				this.vkv = 0m;
			}
		}
		private void UPLSTLZZ()
		{
			this.jw = this.lstjahr * 100m;
			this.UPANTEIL();
			this.lstlzz = this.anteil1;
		}
		private void UPMLST()
		{
			this.zvefaktor = this.zve;
			// zvefaktor keeps zve before the reset. Classes below 5 use the tariff directly, and
			// higher classes use MST56.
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
				this.UPTAB21();
				return;
			}
			this.MST56();
		}
		private void UPEVP()
		{
			// vsp1 is the tbsvorv share of zre4vp, then the rvsatzan share of that, each truncated
			// to two decimals. vsp2 is 12 percent, capped at 3000 for class 3 and 1900 otherwise.
			// The larger of vspn and the vsp from MVSP is kept.
			if (this.KRV > 1)
			{
				this.vsp1 = 0m;
			}
			else
			{
				// The cap is written into zre4vp itself, so vsp2 and MVSP both see the capped
				// value.
				if (this.zre4vp > this.bbgrv)
				{
					this.zre4vp = this.bbgrv;
				}
				this.vsp1 = Math.Floor(this.tbsvorv * this.zre4vp * 100m) / 100m;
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
			// This second cap applies only to vsp3, because vsp2 was already computed.
			if (this.zre4vp > this.bbgkvpv)
			{
				this.zre4vp = this.bbgkvpv;
			}
			// With PKV above 0, vsp3 is PKPV times 12 scaled down by 100, and PKV 2 subtracts the
			// kvsatzag plus pvsatzag share of zre4vp. Otherwise vsp3 is the kvsatzan plus pvsatzan
			// share.
			if (this.PKV > 0)
			{
				if (this.STKL == 6)
				{
					this.vsp3 = 0m;
				}
				else
				{
					this.vsp3 = Math.Floor(this.PKPV * 12m) / 100m;
					if (this.PKV == 2)
					{
						this.vsp3 = Math.Floor((this.vsp3 - this.zre4vp * (this.kvsatzag + this.pvsatzag)) * 100m) / 100m;
					}
				}
			}
			else
			{
				this.vsp3 = Math.Floor(this.zre4vp * (this.kvsatzan + this.pvsatzan) * 100m) / 100m;
			}
			this.vsp = Math.Ceiling(this.vsp3 + this.vsp1);
		}
		private void MST56()
		{
			// Above w2stkl5, UP56 runs at w2stkl5 and the excess is added at 0.42, with 0.45 above
			// w3stkl5. Otherwise UP56 runs at x, and above w1stkl5 the lower of that and UP56 at
			// w1stkl5 plus 0.42 of the excess is kept.
			this.zzx = this.x;
			if (this.zzx > this.w2stkl5)
			{
				this.zx = this.w2stkl5;
				this.UP56();
				if (this.zzx > this.w3stkl5)
				{
					this.st = Math.Floor(this.st + (this.w3stkl5 - this.w2stkl5) * 0.42m);
					this.st = Math.Floor(this.st + (this.zzx - this.w3stkl5) * 0.45m);
					return;
				}
				this.st += (this.zzx - this.w2stkl5) * 0.42m;
				this.st = Math.Floor(this.st);
				return;
			}
			else
			{
				this.zx = this.zzx;
				this.UP56();
				if (this.zzx <= this.w1stkl5)
				{
					return;
				}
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
				return;
			}
		}
		private void UP56()
		{
			// st is the larger of twice the gap between the tariff at 1.25 zx and at 0.75 zx, and
			// 14 percent of zx, floored.
			this.x = Math.Floor(this.zx * 1.25m * 100m) / 100m;
			this.UPTAB21();
			this.st1 = this.st;
			this.x = Math.Floor(this.zx * 0.75m * 100m) / 100m;
			this.UPTAB21();
			this.st2 = this.st;
			this.diff = (this.st1 - this.st2) * 2m;
			this.mist = Math.Floor(this.zx * 0.14m);
			if (this.mist > this.diff)
			{
				this.st = this.mist;
				return;
			}
			this.st = this.diff;
		}
		private void MSOLZ()
		{
			// The multiplication is done in place, so for class 3 the doubled solzfrei is also
			// what MSOLZSTS and MVMT compare against.
			this.solzfrei *= this.kztab;
			if (this.jbmg > this.solzfrei)
			{
				// solzj is the smaller of 5.5 percent of jbmg and 11.9 percent of its excess over
				// solzfrei, each truncated. Example: jbmg 20000 with solzfrei 16956 gives 1100
				// against 362.23, so 362.23.
				this.solzj = this.jbmg * 5.5m / 100m;
				this.solzj = Math.Floor(this.solzj * 100m) / 100m;
				this.solzmin = (this.jbmg - this.solzfrei) * 11.9m / 100m;
				this.solzmin = Math.Floor(this.solzmin * 100m) / 100m;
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
			if (this.R <= 0)
			{
				this.bk = 0m;
				return;
			}
			this.jw = this.jbmg * 100m;
			this.UPANTEIL();
			this.bk = this.anteil1;
		}
		private void UPANTEIL()
		{
			// Spreads the yearly jw to the LZZ period and floors it. Example: jw 120000 with LZZ 2
			// gives 10000.
			if (this.LZZ == 1)
			{
				this.anteil1 = this.jw;
				return;
			}
			if (this.LZZ == 2)
			{
				this.anteil1 = this.jw / 12m;
				this.anteil1 = Math.Floor(this.anteil1);
				return;
			}
			if (this.LZZ == 3)
			{
				this.anteil1 = this.jw * 7m / 360m;
				this.anteil1 = Math.Floor(this.anteil1);
				return;
			}
			if (this.LZZ == 4)
			{
				this.anteil1 = this.jw / 360m;
				this.anteil1 = Math.Floor(this.anteil1);
			}
		}
		private void MSONST()
		{
			// From here on amounts are yearly: lzz becomes 1 and a ZMVB of 0 becomes 12, and LST
			// restores both.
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
				return;
			}
			// MOSONST yields the baseline lstoso without SONSTB. vkvsonst first takes the vkv of
			// that pass and is then replaced by the growth from the second pass.
			this.MOSONST();
			this.UPVKV();
			this.vkvsonst = this.vkv;
			this.zre4j = Math.Floor(this.jre4 + this.SONSTB) / 100m;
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
			// sts is the tariff increase caused by SONSTB, times F, rounded down to a whole
			// hundred and floored at zero.
			this.sts = Math.Floor((this.lstso - this.lstoso) * this.F / 100m) * 100m;
			if (this.STS < 0m)
			{
				this.sts = 0m;
			}
			this.MSOLZSTS();
			if (this.R > 0)
			{
				this.bks = this.STS;
				return;
			}
			this.bks = 0m;
		}
		private void MSOLZSTS()
		{
			// The surcharge test reruns the tariff on zve less kfb, which overwrites st. solzs is
			// paid only if that base exceeds solzfrei.
			if (this.zkf > 0m)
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
				this.x = Math.Floor(this.x);
			}
			if (this.stkl < 5)
			{
				this.UPTAB21();
			}
			else
			{
				this.MST56();
			}
			this.solzsbmg = this.st * this.f;
			this.solzsbmg = Math.Floor(this.solzsbmg);
			if (this.solzsbmg > this.solzfrei)
			{
				this.solzs = this.sts * 5.5m / 100m;
				this.solzs = Math.Floor(this.solzs);
				return;
			}
			this.solzs = 0m;
		}
		private void MVMT()
		{
			if (this.VKAPA < 0m)
			{
				this.vkapa = 0m;
			}
			if (this.VMT + this.VKAPA > 0m)
			{
				// lst1 is the baseline without VMT and VKAPA, reused from MSONST when it gave one.
				if (this.lstso == 0m)
				{
					this.MOSONST();
					this.lst1 = this.lstoso;
				}
				else
				{
					this.lst1 = this.lstso;
				}
				// lst3 comes from a pass with kennvmt 2, in which everything is counted in full
				// and ENTSCH is taken off zre4vp. lst2 comes from the one-fifth pass with kennvmt
				// 1.
				this.vbezbso = this.STERBE + this.VKAPA;
				this.zre4j = Math.Floor(this.jre4 + this.SONSTB + this.VMT + this.VKAPA) / 100m;
				this.zvbezj = Math.Floor(this.JVBEZ + this.VBS + this.VKAPA) / 100m;
				this.kennvmt = 2;
				this.MRE4SONST();
				this.MLSTJAHR();
				this.lst3 = this.st * 100m;
				this.MRE4ABZ();
				this.zre4vp = this.zre4vp - this.JRE4ENT / 100m - this.SONSTENT / 100m;
				this.kennvmt = 1;
				this.MLSTJAHR();
				this.lst2 = this.st * 100m;
				// stv is the smaller increase over lst1, floored at zero, then times F and rounded
				// down to a whole hundred.
				this.stv = this.lst2 - this.lst1;
				this.lst3 -= this.lst1;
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
					this.stv = this.STV * this.F;
					this.stv = Math.Floor(this.STV / 100m) * 100m;
				}
				this.solzvbmg = this.stv / 100m + this.jbmg;
				if (this.solzvbmg > this.solzfrei)
				{
					this.solzv = this.stv * 5.5m / 100m;
					this.solzv = Math.Floor(this.solzv);
				}
				else
				{
					this.solzv = 0m;
				}
				if (this.R > 0)
				{
					this.bkv = this.STV;
					return;
				}
				this.bkv = 0m;
				return;
			}
			else
			{
				this.stv = 0m;
				this.solzv = 0m;
				this.bkv = 0m;
			}
		}
		private void MOSONST()
		{
			// Baseline pass on the yearly inputs without SONSTB. vfrbs1 keeps its allowance total
			// so MRE4SONST can subtract it.
			this.zre4j = this.jre4 / 100m;
			this.zvbezj = this.jvbez / 100m;
			this.jlfreib = this.jfreib / 100m;
			this.jlhinzu = this.jhinzu / 100m;
			this.MRE4();
			this.MRE4ABZ();
			this.zre4vp -= this.jre4ent / 100m;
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
		private void MRE4SONST()
		{
			this.MRE4();
			// The so variants replace fvb before MRE4ABZ reads FVB, and replace fvbz before
			// MZTABFB uses it. vfrbs2 is the allowance growth over the baseline.
			this.fvb = this.fvbso;
			this.MRE4ABZ();
			this.zre4vp = this.zre4vp - this.JRE4ENT / 100m - this.SONSTENT / 100m;
			this.fvbz = this.fvbzso;
			this.MZTABFB();
			this.vfrbs2 = (this.anp + this.fvb + this.fvbz) * 100m - this.vfrbs1;
		}
		private void UPTAB21()
		{
			// Piecewise tariff on x, floored and then multiplied by kztab: zero up to gfb, two
			// quadratic zones, then rates of 0.42 and 0.45. Example: x 20000 gives y 0.5247, rw =
			// (0.5247*208.85 + 2397)*0.5247 = 1315.20, and st = floor(2266.16) = 2266.
			if (this.x < this.gfb + 1m)
			{
				this.st = 0m;
			}
			else if (this.x < 14754m)
			{
				this.y = (this.x - this.gfb) / 10000m;
				this.y = Math.Floor(this.y * 1000000m) / 1000000m;
				this.rw = this.y * 995.21m;
				this.rw += 1400m;
				this.st = Math.Floor(this.rw * this.y);
			}
			else if (this.x < 57919m)
			{
				this.y = (this.x - 14753m) / 10000m;
				this.y = Math.Floor(this.y * 1000000m) / 1000000m;
				this.rw = this.y * 208.85m;
				this.rw += 2397m;
				this.rw *= this.y;
				this.st = Math.Floor(this.rw + 950.96m);
			}
			else if (this.x < 274613m)
			{
				this.st = Math.Floor(this.x * 0.42m - 9136.63m);
			}
			else
			{
				this.st = Math.Floor(this.x * 0.45m - 17374.99m);
			}
			this.st *= this.kztab;
		}
	}
}
