/*
 * Computes a tax amount and the amounts derived from it for one pay period. Inputs are copied into
 * fields, scaled up to a year from the pay period, and reduced by allowances and deductions. The
 * result then goes through a progressive tariff and is converted back to the period. The chain
 * runs twice: once with MPARA's parameters and UPTAB24A, once with later allowances and UPTAB24N,
 * and MLST1224 blends the two annual results. MSONST and MVMT then price extra annual payments as
 * the tax with them minus the tax without them. Every method works on shared inherited fields, so
 * the call order in LST() matters.
 */
using System;

namespace KompaktRechner.Core.LSt
{
	public sealed class PAP2024Dezember : PAP
	{
		/// <summary>
		/// Copies every input into the matching field and then runs the parameterless calculation,
		/// which reads only those fields.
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
			pva = param.PVA;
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
			// Pass 1 (schleifz 1) uses the allowances set in MPARA. Pass 2 resets gfb, w1stkl5 and
			// solzfrei first, because MSOLZ multiplies solzfrei by kztab in place.
			InternClear();
			MPARA();
			MRE4JL();
			vbezbso = 0.0M;
			kennvmt = 0;
			MRE4();
			MRE4ABZ();
			// UPEVP and MVSP clamp zre4vp in place, so it is saved here and restored before the
			// second pass.
			zre4vpm = zre4vp;
			schleifz = 1M;
			MBERECH();
			schleifz = 2M;
			w1stkl5 = 13432M;
			gfb = 11784M;
			solzfrei = 18130M;
			zre4vp = zre4vpm;
			MBERECH();
			// Runs after both passes because it needs the annual amounts each pass stored in
			// jwlsta/jwlstn, jwsolza/jwsolzn and jwbka/jwbkn.
			MLST1224();
			MSONST();
			MVMT();
			// MSONST switches lzz to 1 and may set zmvb to 12; these lines put the values back.
			lzz = lzz_temp;
			zmvb = zmvb_temp;
		}

		protected override void ParameterVersorgungsfreibetrag()
		{
			// Index 0 is unused and j/k run from 1 to 36. Indexes 2–16 step down by the larger
			// amounts and 17–36 by half of them, so tab2[16] = 3000 − 15·120 = 1200 and tab2[36] =
			// 1200 − 20·60 = 0; tab1, tab3 and tab5 likewise reach 0 at index 36.
			tab1 = new decimal[37];
			tab2 = new decimal[37];
			tab3 = new decimal[37];
			tab4 = new decimal[37];
			tab5 = new decimal[37];
			tab1[1] = 0.4M;
			tab2[1] = 3000.0M;
			tab3[1] = 900.0M;
			tab4[1] = 0.4M;
			tab5[1] = 1900.0M;
			for (int i = 2; i < 17; i++)
			{
				tab1[i] = tab1[i - 1] - 0.016M;
				tab2[i] = tab2[i - 1] - 120.0M;
				tab3[i] = tab3[i - 1] - 36.0M;
				tab4[i] = tab1[i - 1] - 0.016M;
				tab5[i] = tab5[i - 1] - 76.0M;
			}
			for (int i = 17; i < 37; i++)
			{
				tab1[i] = tab1[i - 1] - 0.008M;
				tab2[i] = tab2[i - 1] - 60.0M;
				tab3[i] = tab3[i - 1] - 18.0M;
				tab4[i] = tab1[i - 1] - 0.008M;
				tab5[i] = tab5[i - 1] - 38.0M;
				tab1[24] = 0.096M;
				tab4[24] = 0.096M;
			}
		}

		private void MPARA()
		{
			// KRV of 2 or more sets no bbgrv or rvsatzan here; UPEVP then sets vsp1 to 0 and never
			// reads them.
			if (KRV < 2)
			{
				if (KRV == 0)
				{
					bbgrv = 90600.0M;
				}
				else
				{
					bbgrv = 89400.0M;
				}
				rvsatzan = 0.093M;
			}
			bbgkvpv = 62100.0M;
			// KVZ is split between the two sides. For example, KVZ 1.7 gives 1.7 / 2 / 100 + 0.07
			// = 0.0785.
			kvsatzan = KVZ / 2M / 100M + 0.07M;
			kvsatzag = 0.0785M;
			if (PVS == 1)
			{
				pvsatzan = 0.022M;
				pvsatzag = 0.012M;
			}
			else
			{
				pvsatzan = 0.017M;
				pvsatzag = 0.017M;
			}
			// PVZ 1 adds 0.006. Otherwise each PVA step lowers the rate by 0.0025, so PVS 0 with
			// PVA 2 gives 0.017 − 0.005 = 0.012.
			if (PVZ == 1)
			{
				pvsatzan += 0.006M;
			}
			else
			{
				pvsatzan -= PVA * 0.0025M;
			}
			w1stkl5 = 13279.0M;
			w2stkl5 = 33380.0M;
			w3stkl5 = 222260.0M;
			gfb = 11604.0M;
			solzfrei = 18130M;
		}

		private void MRE4JL()
		{
			// Converts the period amounts in hundredths into annual amounts. LZZ 2 multiplies by
			// 12, LZZ 3 by 360/7 (floored to whole hundredths first), and any other value by 360.
			// For example, RE4 300000 with LZZ 2 gives 36000.
			if (LZZ == 1)
			{
				zre4j = RE4 / 100M;
				zvbezj = VBEZ / 100M;
				jlfreib = LZZFREIB / 100M;
				jlhinzu = LZZHINZU / 100M;
			}
			else if (LZZ == 2)
			{
				zre4j = RE4 * 12M / 100M;
				zvbezj = VBEZ * 12M / 100M;
				jlfreib = LZZFREIB * 12M / 100M;
				jlhinzu = LZZHINZU * 12M / 100M;
			}
			else if (LZZ == 3)
			{
				zre4j = Math.Floor(RE4 * 360M / 7M) / 100M;
				zvbezj = Math.Floor(VBEZ * 360M / 7M) / 100M;
				jlfreib = Math.Floor(LZZFREIB * 360M / 7M) / 100M;
				jlhinzu = Math.Floor(LZZHINZU * 360M / 7M) / 100M;
			}
			else
			{
				zre4j = RE4 * 360M / 100M;
				zvbezj = VBEZ * 360M / 100M;
				jlfreib = LZZFREIB * 360M / 100M;
				jlhinzu = LZZHINZU * 360M / 100M;
			}
			if (AF == 0)
			{
				f = 1M;
			}
		}

		private void MRE4()
		{
			// With no zvbezj, every fvb* amount is zero. Otherwise j selects a table row from
			// VJAHR: before 2006 gives 1, 2006–2039 gives VJAHR − 2004, and later gives 36. For
			// example, 2010 gives j 6, with tab1 0.32, tab2 2400 and tab3 720.
			if (zvbezj == 0.0M)
			{
				fvbz = 0.0M;
				fvb = 0.0M;
				fvbzso = 0.0M;
				fvbso = 0.0M;
			}
			else
			{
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
				// For LZZ 1 the caps are prorated over ZMVB months; other periods use the full
				// annual caps.
				if (LZZ == 1)
				{
					vbezb = VBEZM * ZMVB + VBEZS;
					hfvb = tab2[j] / 12M * ZMVB;
					fvbz = Math.Ceiling(tab3[j] / 12M * ZMVB);
				}
				else
				{
					vbezb = VBEZM * 12M + VBEZS;
					hfvb = tab2[j];
					fvbz = tab3[j];
				}
				// fvb is the tab1 share of vbezb, capped by hfvb and by zvbezj. The *so variants
				// also include vbezbso and are only used by MRE4SONST.
				fvb = Math.Ceiling(vbezb * tab1[j] / 100M);
				if (fvb > hfvb)
				{
					fvb = hfvb;
				}
				if (fvb > zvbezj)
				{
					fvb = zvbezj;
				}
				fvbso = Math.Ceiling(fvb + vbezbso * tab1[j] / 100M);
				if (fvbso > tab2[j])
				{
					fvbso = tab2[j];
				}
				hfvbzso = (vbezb + vbezbso) / 100M - fvbso;
				fvbzso = Math.Ceiling(fvbz + vbezbso / 100M);
				if (fvbzso > hfvbzso)
				{
					fvbzso = Math.Ceiling(hfvbzso);
				}
				if (fvbzso > tab3[j])
				{
					fvbzso = tab3[j];
				}
				// fvbz may not exceed what is left of vbezb after fvb.
				hfvbz = vbezb / 100M - fvb;
				if (fvbz > hfvbz)
				{
					fvbz = Math.Ceiling(hfvbz);
				}
			}
			MRE4ALTE();
		}

		private void MRE4ALTE()
		{
			if (ALTER1 == 0)
			{
				alte = 0.0M;
				return;
			}
			// k is chosen from AJAHR the same way j is chosen from VJAHR. For example, with k 6
			// and bmg 10000, ceil(10000 × 0.32) = 3200 is capped at tab5[6] = 1520.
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
			alte = Math.Ceiling(bmg * tab4[k]);
			hbalte = tab5[k];
			if (alte > hbalte)
			{
				alte = hbalte;
			}
		}

		private void MRE4ABZ()
		{
			// FVB and ALTE feed zre4, which is floored at 0. zre4vp starts from the gross zre4j,
			// and ENTSCH is taken out only when kennvmt is 2.
			zre4 = zre4j - FVB - ALTE - jlfreib + jlhinzu;
			if (zre4 < 0.0M)
			{
				zre4 = 0.0M;
			}
			zre4vp = zre4j;
			if (kennvmt == 2)
			{
				zre4vp -= ENTSCH / 100M;
			}
			zvbez = zvbezj - FVB;
			if (zvbez < 0.0M)
			{
				zvbez = 0.0M;
			}
		}

		private void MBERECH()
		{
			// vfrb is computed before MLSTJAHR changes zve, and lstjahr includes factor F.
			if (schleifz == 1M)
			{
				MZTABFBA();
			}
			else
			{
				MZTABFBN();
			}
			vfrb = (anp + fvb + fvbz) * 100.0M;
			MLSTJAHR();
			wvfrb = (zve - gfb) * 100.0M;
			if (wvfrb < 0.0M)
			{
				wvfrb = 0.0M;
			}
			lstjahr = Math.Floor(st * F);
			UPLSTLZZ();
			UPVKVLZZ();
			// With children, the annual tax is recomputed with kfb added to ztabfb, and that tax
			// becomes jbmg for MSOLZ. MRE4ABZ is rerun first because zre4vp was clamped by the
			// previous MLSTJAHR.
			if (zkf > 0.0M)
			{
				ztabfb += kfb;
				MRE4ABZ();
				MLSTJAHR();
				jbmg = Math.Floor(st * F);
			}
			else
			{
				jbmg = lstjahr;
			}
			MSOLZ();
		}

		/// <summary>
		/// anp takes up to 102 from the zvbez part plus up to 1230 from the rest of zre4. For
		/// example, zre4 30000 with zvbez 0 gives anp 1230. For stkl 6 both parts are skipped and
		/// fvbz is zeroed.
		/// </summary>
		private void MZTABFBA()
		{
			anp = 0.0M;
			if (zvbez >= 0.0M && zvbez < fvbz)
			{
				fvbz = zvbez;
			}
			if (stkl < 6)
			{
				if (zvbez > 0.0M)
				{
					if (zvbez - FVBZ < 102M)
					{
						anp = Math.Ceiling(zvbez - FVBZ);
					}
					else
					{
						anp = 102M;
					}
				}
			}
			else
			{
				fvbz = 0.0M;
				fvbzso = 0.0M;
			}
			if (stkl < 6 && zre4 > zvbez)
			{
				if (zre4 - zvbez < 1230M)
				{
					anp = Math.Ceiling(anp + zre4 - zvbez);
				}
				else
				{
					anp += 1230M;
				}
			}
			kztab = 1;
			if (stkl == 1)
			{
				sap = 36M;
				kfb = zkf * 9312M;
			}
			else if (stkl == 2)
			{
				efa = 4260M;
				sap = 36M;
				kfb = zkf * 9312M;
			}
			else if (stkl == 3)
			{
				// kztab 2 makes UPMLST tax half of zve and the tariff double the result.
				kztab = 2;
				sap = 36M;
				kfb = zkf * 9312M;
			}
			else if (stkl == 4)
			{
				sap = 36M;
				kfb = zkf * 4656M;
			}
			else if (stkl == 5)
			{
				sap = 36M;
				kfb = 0.0M;
			}
			else if (stkl == 6)
			{
				kfb = 0.0M;
			}
			ztabfb = efa + anp + sap + fvbz;
		}
        
		/// <summary>
		/// Same as MZTABFBA except that the per-child amounts are 9540, or 4770 for stkl 4.
		/// </summary>
		private void MZTABFBN()
		{
			anp = 0.0M;
			if (zvbez >= 0.0M && zvbez < fvbz)
			{
				fvbz = zvbez;
			}
			if (stkl < 6)
			{
				if (zvbez > 0.0M)
				{
					if (zvbez - FVBZ < 102M)
					{
						anp = Math.Ceiling(zvbez - FVBZ);
					}
					else
					{
						anp = 102M;
					}
				}
			}
			else
			{
				fvbz = 0.0M;
				fvbzso = 0.0M;
			}
			if (stkl < 6 && zre4 > zvbez)
			{
				if (zre4 - zvbez < 1230M)
				{
					anp = Math.Ceiling(anp + zre4 - zvbez);
				}
				else
				{
					anp += 1230M;
				}
			}
			kztab = 1;
			if (stkl == 1)
			{
				sap = 36M;
				kfb = zkf * 9540M;
			}
			else if (stkl == 2)
			{
				efa = 4260M;
				sap = 36M;
				kfb = zkf * 9540M;
			}
			else if (stkl == 3)
			{
				kztab = 2;
				sap = 36M;
				kfb = zkf * 9540M;
			}
			else if (stkl == 4)
			{
				sap = 36M;
				kfb = zkf * 4770M;
			}
			else if (stkl == 5)
			{
				sap = 36M;
				kfb = 0.0M;
			}
			else if (stkl == 6)
			{
				kfb = 0.0M;
			}
			ztabfb = efa + anp + sap + fvbz;
		}

		private void MLSTJAHR()
		{
			UPEVP();
			// For kennvmt 1, a fifth of vmt plus VKAPA is added to zve and the extra tax is
			// multiplied by 5. For example, 1000 without and 1300 with the fifth gives 1000 + 300
			// × 5 = 2500. If zve is negative without those amounts, the total is divided by 5 and
			// the tax is multiplied by 5.
			if (kennvmt != 1)
			{
				zve = zre4 - ztabfb - vsp;
				zve = Math.Floor(zve * 100M) / 100M;
				UPMLST();
				return;
			}
			zve = zre4 - ztabfb - vsp - vmt / 100M - VKAPA / 100M;
			zve = Math.Floor(zve * 100M) / 100M;
			if (zve < 0.0M)
			{
				zve = (zve + vmt / 100M + VKAPA / 100M) / 5M;
				zve = Math.Floor(zve * 100M) / 100M;
				UPMLST();
				st *= 5M;
				return;
			}
			UPMLST();
			stovmt = st;
			zve += (VMT + VKAPA) / 500M;
			zve = Math.Floor(zve * 100M) / 100M;
			UPMLST();
			st = (st - stovmt) * 5M + stovmt;
		}

		private void UPVKVLZZ()
		{
			UPVKV();
			jw = vkv;
			UPANTEIL();
			vkvlzz = anteil1;
		}

		/// <summary>
		/// vkv is the larger of vsp2 and vsp3 in hundredths, or 0 when PKV is 0.
		/// </summary>
		private void UPVKV()
		{
			if (PKV > 0)
			{
				if (vsp2 > vsp3)
				{
					vkv = vsp2 * 100M;
					return;
				}
				vkv = vsp3 * 100M;
				return;
			}
			else
			{
				vkv = 0.0M;
			}
		}

		private void UPLSTLZZ()
		{
			// Stores the annual amount per pass for MLST1224, then converts it to the pay period.
			jw = LSTJAHR * 100M;
			if (schleifz == 1M)
			{
				jwlsta = jw;
			}
			else
			{
				jwlstn = jw;
			}
			UPANTEIL();
			lstlzz = anteil1;
		}

		private void UPMLST()
		{
			zvefaktor = zve;
			// zve below 1 is taxed as 0. stkl 5 and 6 go through MST56 instead of the plain
			// tariff.
			if (zve < 1M)
			{
				zve = 0.0M;
				x = 0.0M;
			}
			else
			{
				x = Math.Floor(zve / kztab);
			}
			if (STKL < 5)
			{
				if (schleifz == 1M)
				{
					UPTAB24A();
					return;
				}
				UPTAB24N();
				return;
			}
			else
			{
				MST56();
			}
		}

		private void UPEVP()
		{
			// vsp1 and vsp2 use zre4vp capped only at bbgrv, before MVSP lowers it to bbgkvpv. For
			// example, 100000 with KRV 0 gives vsp1 = 90600 × 0.093 = 8425.80, vsp2 capped at
			// 1900, and vspn 10326. vsp ends as the larger of vspn and the MVSP result.
			if (KRV > 1)
			{
				vsp1 = 0.0M;
			}
			else
			{
				if (zre4vp > bbgrv)
				{
					zre4vp = bbgrv;
				}
				vsp1 = Math.Floor(zre4vp * rvsatzan * 100M) / 100M;
			}
			vsp2 = Math.Floor(0.12M * zre4vp * 100M) / 100M;
			if (STKL == 3)
			{
				vhb = 3000.0M;
			}
			else
			{
				vhb = 1900.0M;
			}
			if (vsp2 > vhb)
			{
				vsp2 = vhb;
			}
			vspn = Math.Ceiling(vsp1 + vsp2);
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
			// PKPV is taken as a monthly amount in hundredths and scaled to a year. PKV 2 deducts
			// the kvsatzag and pvsatzag share of zre4vp.
			if (PKV > 0)
			{
				if (STKL == 6)
				{
					vsp3 = 0.0M;
				}
				else
				{
					vsp3 = Math.Floor(PKPV * 12M) / 100M;
					if (PKV == 2)
					{
						vsp3 = Math.Floor((vsp3 - zre4vp * (kvsatzag + pvsatzag)) * 100M) / 100M;
					}
				}
			}
			else
			{
				vsp3 = Math.Floor(zre4vp * (kvsatzan + pvsatzan) * 100M) / 100M;
			}
			vsp = Math.Ceiling(vsp3 + vsp1);
		}

		private void MST56()
		{
			zzx = x;
			// Up to w1stkl5 the result is UP56. Between w1stkl5 and w2stkl5 it is the lower of
			// UP56 and UP56(w1stkl5) plus 42% of the excess. Above w2stkl5 it is UP56(w2stkl5)
			// plus 42% up to w3stkl5 and 45% beyond.
			if (zzx > w2stkl5)
			{
				zx = w2stkl5;
				UP56();
				if (zzx > w3stkl5)
				{
					st = Math.Floor(st + (w3stkl5 - w2stkl5) * 0.42M);
					st = Math.Floor(st + (zzx - w3stkl5) * 0.45M);
					return;
				}
				st += (zzx - w2stkl5) * 0.42M;
				st = Math.Floor(st);
				return;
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
					hoch = Math.Floor(st + (zzx - w1stkl5) * 0.42M);
					if (hoch < vergl)
					{
						st = hoch;
						return;
					}
					st = vergl;
				}
				return;
			}
		}

		private void UP56()
		{
			// Doubles the tariff gap between 1.25·zx and 0.75·zx, with a minimum of 14% of zx. For
			// example, with zx 10000 and gfb 11604: 12500 gives 132, 7500 gives 0, and diff 264 is
			// below mist 1400, so st is 1400.
			x = Math.Floor(zx * 1.25M * 100M) / 100M;
			if (schleifz == 1M)
			{
				UPTAB24A();
			}
			else
			{
				UPTAB24N();
			}
			st1 = st;
			x = Math.Floor(zx * 0.75M * 100M) / 100M;
			if (schleifz == 1M)
			{
				UPTAB24A();
			}
			else
			{
				UPTAB24N();
			}
			st2 = st;
			diff = (st1 - st2) * 2M;
			mist = Math.Floor(zx * 0.14M);
			if (mist > diff)
			{
				st = mist;
				return;
			}
			st = diff;
		}

		private void MSOLZ()
		{
			solzfrei *= kztab;
			// 5.5% of jbmg, limited to 11.9% of the part above solzfrei. For example, jbmg 20000
			// and solzfrei 18130 give min(1100, 222.53) = 222.53.
			if (jbmg > solzfrei)
			{
				solzj = jbmg * 5.5M / 100M;
				solzj = Math.Floor(solzj * 100M) / 100M;
				solzmin = (jbmg - solzfrei) * 11.9M / 100M;
				solzmin = Math.Floor(solzmin * 100M) / 100M;
				if (solzmin < solzj)
				{
					solzj = solzmin;
				}
				jw = solzj * 100M;
				if (schleifz == 1M)
				{
					jwsolza = jw;
				}
				else
				{
					jwsolzn = jw;
				}
				UPANTEIL();
				solzlzz = anteil1;
			}
			else
			{
				solzlzz = 0.0M;
			}
			if (R > 0)
			{
				jw = jbmg * 100M;
				if (schleifz == 1M)
				{
					jwbka = jw;
				}
				else
				{
					jwbkn = jw;
				}
				UPANTEIL();
				bk = anteil1;
				return;
			}
			bk = 0.0M;
		}

		private void MLST1224()
		{
			if (lzz > 1)
			{
				// jw = 12·n − 11·a over the year. For example, 500000 in the first pass and 490000
				// in the second gives 380000, which is 31666 per month. For LZZ 1 the second
				// pass's values are kept.
				jw = jwlstn - 11M * (jwlsta - jwlstn);
				if (jw < 0.0M)
				{
					anteil1 = 0.0M;
				}
				else
				{
					UPANTEIL();
				}
				lstlzz = anteil1;
				jw = jwsolzn - 11M * (jwsolza - jwsolzn);
				if (jw < 0.0M)
				{
					anteil1 = 0.0M;
				}
				else
				{
					UPANTEIL();
				}
				solzlzz = anteil1;
				jw = jwbkn - 11M * (jwbka - jwbkn);
				if (jw < 0.0M)
				{
					anteil1 = 0.0M;
				}
				else
				{
					UPANTEIL();
				}
				bk = anteil1;
			}
		}

		private void UPANTEIL()
		{
			// Reverses MRE4JL and floors to whole hundredths. An LZZ outside 1–4 leaves anteil1
			// unchanged.
			if (LZZ == 1)
			{
				anteil1 = jw;
				return;
			}
			if (LZZ == 2)
			{
				anteil1 = jw / 12M;
				anteil1 = Math.Floor(anteil1);
				return;
			}
			if (LZZ == 3)
			{
				anteil1 = jw * 7M / 360M;
				anteil1 = Math.Floor(anteil1);
				return;
			}
			if (LZZ == 4)
			{
				anteil1 = jw / 360M;
				anteil1 = Math.Floor(anteil1);
			}
		}

		private void MSONST()
		{
			lzz_temp = LZZ;
			lzz = 1;
			zmvb_temp = zmvb;
			if (ZMVB == 0)
			{
				zmvb = 12;
			}
			// Without SONSTB or MBV, every amount for the extra payment is zero. Otherwise lstoso
			// (from MOSONST, without the payment) is compared with the tax including it, and the
			// difference times F is floored to whole units of 100.
			if (SONSTB == 0.0M && MBV == 0.0M)
			{
				vkvsonst = 0.0M;
				lstso = 0.0M;
				sts = 0.0M;
				solzs = 0.0M;
				bks = 0.0M;
				return;
			}
			MOSONST();
			UPVKV();
			vkvsonst = vkv;
			zre4j = Math.Floor(JRE4 + SONSTB) / 100M;
			zvbezj = Math.Floor(JVBEZ + VBS) / 100M;
			vbezbso = STERBE;
			MRE4SONST();
			MLSTJAHR();
			wvfrbm = (zve - gfb) * 100.0M;
			if (wvfrbm < 0.0M)
			{
				wvfrbm = 0.0M;
			}
			UPVKV();
			vkvsonst = vkv - VKVSONST;
			lstso = st * 100M;
			sts = Math.Floor((lstso - lstoso) * F / 100M) * 100M;
			STSMIN();
		}

		private void STSMIN()
		{
			// A negative sts is taken off the period amounts only when MBV is set, with each
			// result floored at 0. sts and solzs then become 0.
			if (STS < 0.0M)
			{
				if (MBV != 0.0M)
				{
					lstlzz += sts;
					if (lstlzz < 0.0M)
					{
						lstlzz = 0.0M;
					}
					solzlzz = Math.Floor(solzlzz + sts * 5.5M / 100M);
					if (solzlzz < 0.0M)
					{
						solzlzz = 0.0M;
					}
					bk += sts;
					if (bk < 0.0M)
					{
						bk = 0.0M;
					}
				}
				sts = 0.0M;
				solzs = 0.0M;
			}
			else
			{
				MSOLZSTS();
			}
			if (R > 0)
			{
				bks = sts;
				return;
			}
			bks = 0.0M;
		}

		private void MSOLZSTS()
		{
			// Decides whether the threshold solzfrei (already multiplied by kztab in MSOLZ) is
			// passed, using tax on zve less kfb. solzs is then 5.5% of sts.
			if (zkf > 0.0M)
			{
				solzszve = zve - kfb;
			}
			else
			{
				solzszve = zve;
			}
			if (solzszve < 1M)
			{
				solzszve = 0.0M;
				x = 0.0M;
			}
			else
			{
				x = solzszve / kztab;
				x = Math.Floor(x);
			}
			if (STKL < 5)
			{
				UPTAB24N();
			}
			else
			{
				MST56();
			}
			solzsbmg = st * F;
			solzsbmg = Math.Floor(solzsbmg);
			if (solzsbmg > solzfrei)
			{
				solzs = sts * 5.5M / 100M;
				solzs = Math.Floor(solzs);
				return;
			}
			solzs = 0.0M;
		}

		private void MVMT()
		{
			if (VKAPA < 0.0M)
			{
				vkapa = 0.0M;
			}
			// When lstso is 0, MOSONST supplies the baseline lst1. lst3 is the tax without the
			// fifth rule (kennvmt 2) and lst2 the tax with it (kennvmt 1). stv is the smaller
			// excess over lst1, set to 0 if negative, otherwise multiplied by F and floored to
			// units of 100.
			if (VMT + VKAPA > 0.0M)
			{
				if (lstso == 0.0M)
				{
					MOSONST();
					lst1 = lstoso;
				}
				else
				{
					lst1 = lstso;
				}
				vbezbso = STERBE + VKAPA;
				zre4j = Math.Floor(JRE4 + SONSTB + VMT + VKAPA) / 100M;
				zvbezj = Math.Floor(JVBEZ + VBS + VKAPA) / 100M;
				kennvmt = 2;
				MRE4SONST();
				MLSTJAHR();
				lst3 = st * 100M;
				MRE4ABZ();
				zre4vp = zre4vp - JRE4ENT / 100M - SONSTENT / 100M;
				kennvmt = 1;
				MLSTJAHR();
				lst2 = st * 100M;
				stv = lst2 - lst1;
				lst3 -= lst1;
				if (lst3 < STV)
				{
					stv = lst3;
				}
				if (STV < 0.0M)
				{
					stv = 0.0M;
				}
				else
				{
					stv = STV * F;
					stv = Math.Floor(STV / 100M) * 100M;
				}
				solzvbmg = stv / 100M + jbmg;
				// The check uses stv in whole units added to jbmg.
				if (solzvbmg > solzfrei)
				{
					solzv = stv * 5.5M / 100M;
					solzv = Math.Floor(solzv);
				}
				else
				{
					solzv = 0.0M;
				}
				if (R > 0)
				{
					bkv = STV;
					return;
				}
				bkv = 0.0M;
				return;
			}
			else
			{
				stv = 0.0M;
				solzv = 0.0M;
				bkv = 0.0M;
			}
		}

		private void MOSONST()
		{
			// Annual tax from the annual inputs alone, using the second pass's MZTABFBN, kept in
			// hundredths as lstoso.
			zre4j = JRE4 / 100M;
			zvbezj = JVBEZ / 100M;
			jlfreib = JFREIB / 100M;
			jlhinzu = JHINZU / 100M;
			MRE4();
			MRE4ABZ();
			zre4vp -= JRE4ENT / 100M;
			MZTABFBN();
			vfrbs1 = (anp + fvb + fvbz) * 100.0M;
			MLSTJAHR();
			wvfrbo = (zve - gfb) * 100.0M;
			if (wvfrbo < 0.0M)
			{
				wvfrbo = 0.0M;
			}
			lstoso = st * 100M;
		}

		private void MRE4SONST()
		{
			MRE4();
			// Swaps in fvbso and fvbzso, which include vbezbso, and adds MBV to zre4vp. vfrbs2
			// depends on vfrbs1 from MOSONST.
			fvb = fvbso;
			MRE4ABZ();
			zre4vp = zre4vp + MBV / 100M - JRE4ENT / 100M - SONSTENT / 100M;
			fvbz = fvbzso;
			MZTABFBN();
			vfrbs2 = (anp + fvb + fvbz) * 100.0M - vfrbs1;
		}

		private void UPTAB24A()
		{
			// Zero up to gfb, then two quadratic zones and two linear zones. For example, at x
			// 50000: y = 3.2995 and (3.2995 × 181.19 + 2397) × 3.2995 + 991.21 gives 10872 in
			// UPTAB24N.
			if (x < gfb + 1M)
			{
				st = 0.0M;
			}
			else if (x < 17006M)
			{
				y = (x - gfb) / 10000M;
				y = Math.Floor(y * 1000000M) / 1000000M;
				rw = y * 922.98M;
				rw += 1400M;
				st = Math.Floor(rw * y);
			}
			else if (x < 66761M)
			{
				y = (x - 17005M) / 10000M;
				y = Math.Floor(y * 1000000M) / 1000000M;
				rw = y * 181.19M;
				rw += 2397M;
				rw *= y;
				st = Math.Floor(rw + 1025.38M);
			}
			else if (x < 277826M)
			{
				st = Math.Floor(x * 0.42M - 10602.13M);
			}
			else
			{
				st = Math.Floor(x * 0.45M - 18936.88M);
			}
			st *= kztab;
		}

		/// <summary>
		/// Same zones as UPTAB24A, with the coefficients and constants of the second pass.
		/// </summary>
		private void UPTAB24N()
		{
			if (x < gfb + 1M)
			{
				st = 0.0M;
			}
			else if (x < 17006M)
			{
				y = (x - gfb) / 10000M;
				y = Math.Floor(y * 1000000M) / 1000000M;
				rw = y * 954.8M;
				rw += 1400M;
				st = Math.Floor(rw * y);
			}
			else if (x < 66761M)
			{
				y = (x - 17005M) / 10000M;
				y = Math.Floor(y * 1000000M) / 1000000M;
				rw = y * 181.19M;
				rw += 2397M;
				rw *= y;
				st = Math.Floor(rw + 991.21M);
			}
			else if (x < 277826M)
			{
				st = Math.Floor(x * 0.42M - 10636.31M);
			}
			else
			{
				st = Math.Floor(x * 0.45M - 18971.06M);
			}
			st *= kztab;
		}
	}
}
