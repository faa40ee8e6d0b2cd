/*
 * Computes a yearly tax and a 5.5% surcharge from pay given in hundredths for one pay period, then
 * splits the results back to that period. LST runs the steps in a fixed order: set rates,
 * annualise pay, apply pension and age relief, deduct allowances and contributions, apply the
 * tariff in UPTAB23, then handle one-off payments (MSONST) and multi-year payments (MVMT). All
 * steps share instance fields, so later steps read what earlier ones left, and several steps are
 * rerun with other inputs. Amounts arrive in hundredths and are worked in whole units after
 * dividing by 100.
 */
using System;

namespace KompaktRechner.Core.LSt
{
	public sealed class PAP2023P : PAP
	{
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
			InternClear();
			MPARA();
			MRE4JL();
			// vbezbso and kennvmt must be zero for the regular run so MRE4 adds no one-off pension
			// part and MRE4ABZ deducts no ENTSCH; MSONST and MVMT set them later.
			vbezbso=0; kennvmt=0;
			MRE4();
			MRE4ABZ();
			MBERECH();
			MSONST();
			MVMT();
			// MSONST forces lzz to 1 and may set zmvb to 12 for its yearly runs, so the saved
			// values are put back here.
			lzz = lzz_temp;
			zmvb = zmvb_temp;
		}

		protected override void ParameterVersorgungsfreibetrag()
		{
			// Builds five tables used from index 1 to 36 (index 0 stays zero), read with j from
			// VJAHR in MRE4 and k from AJAHR in MRE4ALTE. Rows step down from row 1, e.g. tab2
			// falls by 120 up to row 16 (3000 - 15*120 = 1200), then by 60 to row 36 (1200 - 20*60
			// = 0).
			tab1 = new decimal[37];
			tab2 = new decimal[37];
			tab3 = new decimal[37];
			tab4 = new decimal[37];
			tab5 = new decimal[37];
			tab1[1] = 0.4M;
			tab2[1] = 3000.00M;
			tab3[1] = 900.00M;
			tab4[1] = 0.4M;
			tab5[1] = 1900.00M;
			int i;
			for (i = 2; i < 17; i++)
			{
				tab1[i] = tab1[i-1] - 0.016M;
				tab2[i] = tab2[i-1] - 120.00M;
				tab3[i] =  tab3[i-1] - 36.00M;
				tab4[i] = tab1[i-1] - 0.016M;
				tab5[i] = tab5[i-1] - 76.00M;
			}
			for (i = 17; i < 37; i++)
			{
				tab1[i] = tab1[i-1] - 0.008M;
				tab2[i] = tab2[i-1] - 60.00M;
				tab3[i] =  tab3[i-1] - 18.00M;
				tab4[i] = tab1[i-1] - 0.008M;
				tab5[i] = tab5[i-1] - 38.00M;
				tab1[24] = 0.096M;
				tab4[24] = 0.096M;
			}

		}

		private void MPARA()
		{
			// Only KRV 0 and 1 set bbgrv, rvsatzan and tbsvorv; for other values UPEVP skips this
			// part.
			if (KRV < 2)
			{
				if (KRV == 0)
				{
					bbgrv = 87600;
				}
				else bbgrv = 85200;
				rvsatzan = 0.093M;
				tbsvorv = 1.00M;
			}
			bbgkvpv = 59850;
			// KVZ is a percentage, halved and added to 0.07, e.g. KVZ 1.6 gives 1.6/200 + 0.07 =
			// 0.078.
			kvsatzan = KVZ / 2 / 100 + 0.07M;
			kvsatzag = 0.0780M;
			// LZZ 1 uses its own rates; PVS shifts part of the rate between the two shares and PVZ
			// raises only pvsatzan.
			if (LZZ == 1)
			{
				if (PVS == 1)
				{
					pvsatzan = 0.021125M;
					pvsatzag = 0.011125M;
				}
				else
				{
					pvsatzan = 0.016125M;
					pvsatzag = 0.016125M;
				}
				if (PVZ == 1) pvsatzan = pvsatzan + 0.00475M;
			}
			else
			{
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
				if (PVZ == 1) pvsatzan = pvsatzan + 0.006M;
			}
			w1stkl5 = 12485;
			w2stkl5 = 31404;
			w3stkl5 = 222260;
			gfb = 10908;
			solzfrei = 17543;
		}

		private void MRE4JL()
		{
			// Turns period amounts in hundredths into yearly whole units: LZZ 1 as is, 2 times 12,
			// 3 times 360/7 floored before dividing, any other times 360. E.g. monthly RE4 300000
			// gives 300000*12/100 = 36000.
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
			if (AF == 0) f = 1.0M;
		}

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
				// VJAHR is clamped to rows 1..36: before 2006 row 1, 2010 row 6, from 2040 row 36.
				if (VJAHR < 2006) j = 1;
				else if (VJAHR < 2040) j = VJAHR - 2004;
				else j = 36;

				// For a yearly period only ZMVB months count, so the tab2 and tab3 caps are
				// prorated by ZMVB/12; other periods use the full caps and twelve payments of
				// VBEZM plus VBEZS.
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

				// The relief is the tab1 rate on vbezb in hundredths, rounded up, then capped by
				// the prorated maximum and by the yearly pension pay.
				fvb = Math.Ceiling(vbezb * tab1[j] / 100);
				if (fvb > hfvb) fvb = hfvb;
				if (fvb > zvbezj) fvb = zvbezj;

				// These one-off variants add vbezbso, which is nonzero only after MSONST or MVMT
				// set it, and are capped by the full-year table values.
				fvbso = Math.Ceiling(fvb + vbezbso * tab1[j] / 100);
				if (fvbso > tab2[j]) fvbso = tab2[j];

				hfvbzso = (vbezb + vbezbso) / 100 - fvbso;
				fvbzso = Math.Ceiling(fvbz + vbezbso / 100);
				if (fvbzso > hfvbzso) fvbzso = Math.Ceiling(hfvbzso);
				if (fvbzso > tab3[j]) fvbzso = tab3[j];

				// fvbz may not exceed the pension pay left after fvb.
				hfvbz = vbezb / 100 - fvb;
				if (fvbz > hfvbz ) fvbz = Math.Ceiling(hfvbz);
			}
			MRE4ALTE();
		}

		private void MRE4ALTE()
		{
			if (ALTER1 == 0)
			{
				alte = 0;
			}
			else
			{
				if (AJAHR < 2006) k = 1;
				else if (AJAHR < 2040) k = AJAHR - 2004;
				else k = 36;
				// The age relief uses pay without pension pay, times the tab4 rate of row k,
				// rounded up and capped by tab5[k].
				bmg = zre4j - zvbezj;
				alte = Math.Ceiling(bmg * tab4[k]);
				hbalte = tab5[k];
				if (alte > hbalte) alte = hbalte;
			}
		}

		private void MRE4ABZ()
		{
			zre4 = zre4j - FVB - ALTE - jlfreib + jlhinzu;
			if (zre4 < 0) zre4 = 0;
			// zre4vp starts from gross yearly pay and is the base for contributions in UPEVP and
			// MVSP, which cap it in place.
			zre4vp = zre4j;

			if (kennvmt == 2) zre4vp -= ENTSCH / 100;
			zvbez = zvbezj - FVB;
			if (zvbez < 0) zvbez = 0;
		}

		private void MBERECH()
		{
			// MZTABFB must come first because ztabfb and kztab feed MLSTJAHR.
			MZTABFB();
			vfrb = (anp + fvb + fvbz) * 100;
			MLSTJAHR();
			wvfrb = (zve - gfb) * 100;
			if (wvfrb < 0) wvfrb = 0;
			lstjahr = Math.Floor(st * F);
			UPLSTLZZ();
			UPVKVLZZ();
			// With children, kfb is added and the tax recomputed; this figure feeds only the
			// surcharge base jbmg, while lstjahr and lstlzz keep the result without it.
			if (ZKF > 0)
			{
				ztabfb = ztabfb + kfb;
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

		private void MZTABFB()
		{
			anp = 0.0M;
			// fvbz is cut down to the pension pay that remains.
			if ((zvbez >= 0) && (zvbez < fvbz)) fvbz = zvbez;
			if (STKL < 6)
			{
				if (zvbez > 0)
				{
					// Below class 6, anp takes up to 102 of pension pay after FVBZ and up to 1230
					// of other pay, e.g. zre4 500 with no pension gives anp 500.
					if ((zvbez - FVBZ) < 102.00M)
						anp = Math.Ceiling(zvbez - FVBZ);
					else            
						anp = 102.00M;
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
					if ((zre4 - zvbez) < 1230.00M)
						anp = Math.Ceiling(anp + zre4 - zvbez);
					else
						anp = anp + 1230.00M;
				}
			}

			// kztab 2 for class 3 makes UPMLST tax half the income, UPTAB23 double the result and
			// MSOLZ double the threshold.
			kztab = 1;
			switch (STKL)
			{
				case 1:
					sap = 36.00M;
					kfb = ZKF * 8952.00M;
					break;
				case 2:
					efa = 4260.00M;
					sap = 36.00M;
					kfb = ZKF * 8952.00M;
					break;
				case 3:
					kztab = 2;
					sap = 36.00M;
					kfb = ZKF * 8952.00M;
					break;
				case 4:
					sap = 36.00M;
					kfb = ZKF * 4476.00M;
					break;
				case 5:
					sap = 36.00M;
					kfb = 0.00M;
					break;
				case 6:
					kfb = 0.00M;
					break;
			}
			ztabfb = efa + anp + sap + fvbz;
		}

		private void MLSTJAHR()
		{
			UPEVP();
			// kennvmt 1 taxes VMT and VKAPA by a one-fifth rule: tax on the rest, tax with a fifth
			// added, and five times the rise added, e.g. 1000 rising to 1300 gives 1000 + 5*300 =
			// 2500.
			if (kennvmt != 1)
			{
				zve = zre4 - ztabfb - vsp;
				zve = Math.Floor(zve * 100) / 100;
				UPMLST();
				return;
			}
			zve = zre4 - ztabfb - vsp - VMT / 100 - VKAPA / 100;
			zve = Math.Floor(zve * 100) / 100;
			if (zve >= 0)
			{
				UPMLST();
				stovmt = st;
				zve = zve + (VMT + VKAPA) / 500;
				zve = Math.Floor(zve * 100) / 100;
				UPMLST();
				st = (st - stovmt) * 5 + stovmt;
				return;
			}
			// When the rest is negative, a fifth of the whole income is taxed and the tax
			// multiplied by five.
			zve = (zve + VMT / 100 + VKAPA / 100) / 5;
			zve = Math.Floor(zve * 100) / 100;
			UPMLST();
			st = st * 5;
		}

		private void UPVKVLZZ()
		{
			UPVKV();
			jw = vkv;
			UPANTEIL();
			vkvlzz = anteil1;
		}

		private void UPVKV()
		{
			// With PKV above 0 the larger of vsp2 and vsp3 is used, in hundredths; otherwise none.
			if (PKV > 0)
			{
				if (vsp2 > vsp3)
					vkv = vsp2 * 100;
				else
					vkv = vsp3 * 100;
			}
			else vkv = 0;
		}

		private void UPLSTLZZ()
		{
			jw = LSTJAHR * 100;
			UPANTEIL();
			lstlzz = anteil1;
		}

		private void UPMLST()
		{
			zvefaktor = zve;
			// Income below 1 is taxed as zero; otherwise x is the whole-unit income per kztab
			// share.
			if (zve < 1)
			{
				zve = 0.0M;
				x = 0.0M;
			}
			else
				x = Math.Floor(zve / kztab);

			if (STKL < 5)
			{
				UPTAB23();
			}
			else
			{
				MST56();
			}
		}

		private void UPEVP()
		{
			// vsp1 is the capped pay times tbsvorv, then times rvsatzan, each floored to
			// hundredths.
			if (KRV <= 1)
			{
				if (zre4vp > bbgrv) zre4vp = bbgrv;
				vsp1 = Math.Floor(tbsvorv * zre4vp * 100) / 100;
				vsp1 = Math.Floor(rvsatzan * vsp1 * 100) / 100;
			}
			else
			{
				vsp1 = 0.00M;
			}
			// vsp2 is 12% of the base, capped at 3000 for class 3 and 1900 otherwise; the larger
			// of vspn and the MVSP result is kept.
			vsp2 = Math.Floor(0.12M * zre4vp * 100) / 100;
			if (STKL == 3) vhb = 3000.00M;
			else vhb = 1900.00M;
			if (vsp2 > vhb) vsp2 = vhb;
			vspn = Math.Ceiling(vsp1 + vsp2);
			// MVSP caps zre4vp at bbgkvpv in place, so it must run after vsp1 and vsp2 used the
			// earlier value.
			MVSP();
			if (vspn > VSP) vsp = vspn;
		}

		private void MVSP()
		{
			if (zre4vp > bbgkvpv) zre4vp = bbgkvpv;
			// Private cover uses PKPV times twelve, reduced for PKV 2 by the employer rates on
			// capped pay, and none for class 6; otherwise capped pay times the employee rates.
			if (PKV > 0)
			{
				if (STKL == 6)
				{
					vsp3 = 0.00M;
				}
				else
				{
					vsp3 = Math.Floor(PKPV * 12) / 100;
					if (PKV == 2)
						vsp3 = Math.Floor((vsp3 - zre4vp * (kvsatzag + pvsatzag)) * 100) / 100;
				}
			}
			else
				vsp3 = Math.Floor(zre4vp * (kvsatzan + pvsatzan) * 100) / 100;
			vsp = Math.Ceiling(vsp3 + vsp1);
		}

		private void MST56()
		{
			// Up to w1stkl5 UP56 alone sets the tax; up to w2stkl5 the lower of that and the tax
			// at w1 plus 42% of the excess; above w2 the tax at w2 plus 42% up to w3 and 45%
			// beyond.
			zzx = x;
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
				st = st + (zzx - w2stkl5) * 0.42M;
				st = Math.Floor(st);
				return;
			}
			zx = zzx;
			UP56();
			if (zzx <= w1stkl5)
				return;
			vergl = st;
			zx = w1stkl5;
			UP56();
			hoch = Math.Floor(st + (zzx - w1stkl5) * 0.42M);
			if (hoch < vergl) st = hoch;
			else st = vergl;
		}

		private void UP56()
		{
			// Takes twice the gap between tariff tax at 125% and 75% of zx, but at least 14% of
			// zx; e.g. taxes 3000 and 1000 give 4000, above the 2800 minimum for zx 20000.
			x = Math.Floor(zx * 1.25M * 100) / 100;
			UPTAB23();
			st1 = st;
			x = Math.Floor(zx * 0.75M * 100) / 100;
			UPTAB23();
			st2 = st;
			diff = (st1 - st2) * 2.0M;
			mist = Math.Floor(zx * 0.14M);
			if (mist > diff) st = mist;
			else st = diff;
		}

		private void MSOLZ()
		{
			// The threshold is scaled in place, relying on MPARA having set it fresh in this run.
			solzfrei = solzfrei * kztab;
			if (jbmg > solzfrei)
			{
				// The surcharge is 5.5% of jbmg but at most 11.9% of the part above the threshold,
				// e.g. jbmg 18000 over 17543: 990 against 54.38, so 54.38.
				solzj = jbmg * 5.5M / 100;
				solzj = Math.Floor(solzj * 100) / 100;
				solzmin = (jbmg - solzfrei) * 11.9M / 100;
				solzmin = Math.Floor(solzmin * 100) / 100;
				if (solzmin < solzj) solzj = solzmin;
				jw = solzj * 100;
				UPANTEIL();
				solzlzz = anteil1;
			}
			else solzlzz = 0;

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

		private void UPANTEIL()
		{
			// Divides a yearly value in hundredths by the period, floored: LZZ 2 by 12, 3 by
			// 360/7, 4 by 360; other values above 1 leave anteil1 unchanged. E.g. 120050 monthly
			// gives 10004.
			if (LZZ == 1)
			{
				anteil1 = jw;
			}
			else if (LZZ == 2)
			{
				anteil1 = jw / 12M;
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

		private void MSONST()
		{
			// The one-off run treats all as yearly, so lzz is 1 and zero zmvb becomes 12 until LST
			// restores them.
			lzz_temp = LZZ;
			lzz = 1;
			zmvb_temp = zmvb;
			if (ZMVB == 0) zmvb = 12;
			if ((SONSTB == 0) && (MBV == 0))
			{
				vkvsonst = 0.0M;
				lstso = 0.0M;
				sts = 0.0M;
				solzs = 0.0M;
				bks = 0.0M;
			}
			else
			{
				// MOSONST leaves lstoso, the tax without one-off pay; the next run adds SONSTB,
				// VBS and STERBE, and sts keeps the rise rounded down to whole units, e.g. 12345
				// becomes 12300.
				MOSONST();
				UPVKV();
				vkvsonst = vkv;
				zre4j = Math.Floor(JRE4 + SONSTB) / 100;
				zvbezj = Math.Floor(JVBEZ + VBS) / 100;
				vbezbso = STERBE;
				MRE4SONST();
				MLSTJAHR();
				wvfrbm = (zve - gfb) * 100;
				if (wvfrbm < 0) wvfrbm = 0;
				UPVKV();
				vkvsonst = vkv - VKVSONST;
				lstso = st * 100;
				sts = Math.Floor((lstso - lstoso) * F / 100) * 100;
				STSMIN();
			}
		}

		private void STSMIN()
		{
			// A negative rise becomes zero; with MBV nonzero it is first taken off lstlzz, solzlzz
			// and bk, each floored at zero.
			if (STS < 0)
			{
				if (MBV != 0)
				{
					lstlzz = lstlzz + sts;
					if (lstlzz < 0) lstlzz = 0;
					solzlzz = Math.Floor(solzlzz + sts * 5.5M / 100);
					if (solzlzz < 0) solzlzz = 0;
					bk = bk + sts;
					if (bk < 0) bk = 0;
				}
				sts = 0.0M;
				solzs = 0.0M;
			}
			else MSOLZSTS();
			if (R > 0)
				bks = sts;
			else
				bks = 0;
		}

		private void MSOLZSTS()
		{
			// The threshold is tested on tax for zve less kfb; above it solzs is 5.5% of sts,
			// floored.
			if (ZKF > 0)
				solzszve = zve - kfb;
			else
				solzszve = zve;
			if (solzszve < 1)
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
				UPTAB23();
			}
			else
			{
				MST56();
			}

			solzsbmg = st * F;
			solzsbmg = Math.Floor(solzsbmg);
			if (solzsbmg > solzfrei)
				solzs = sts * 5.5M / 100;
			else
				solzs = 0;
			solzs = Math.Floor(solzs);
		}

		private void MVMT()
		{
			if (VKAPA < 0)
				vkapa = 0.0M;
			if ((VMT + VKAPA) > 0)
			{
				// lst1 is tax without multi-year pay; MOSONST runs if MSONST left no lstso.
				if (lstso == 0)
				{
					MOSONST();
					lst1 = lstoso;
				}
				else
					lst1 = lstso;
				vbezbso = STERBE + VKAPA;
				zre4j = Math.Floor(JRE4 + SONSTB + VMT + VKAPA) / 100;
				zvbezj = Math.Floor(JVBEZ + VBS + VKAPA) / 100;
				// kennvmt 2 gives lst3 with everything taxed normally and kennvmt 1 the one-fifth
				// rule; stv takes the smaller rise over lst1, floored at zero, then scaled and
				// rounded down to whole units.
				kennvmt = 2;
				MRE4SONST();
				MLSTJAHR();
				lst3 = st * 100;
				MRE4ABZ();
				zre4vp = zre4vp - JRE4ENT / 100 - SONSTENT / 100;
				kennvmt = 1;
				MLSTJAHR();
				lst2 = st * 100;
				stv = lst2 - lst1;
				lst3 = lst3 - lst1;
				if (lst3 < STV)
					stv = lst3;
				if (STV < 0) stv = 0;
				else
				{
					stv = STV * F;
					stv = Math.Floor(STV / 100) * 100;
				}
				// The threshold is tested on stv in units plus jbmg.
				solzvbmg = stv / 100 + jbmg;
				if (solzvbmg > solzfrei)
				{
					solzv = stv * 5.5M / 100;
					solzv = Math.Floor(solzv);
				}
				else
					solzv = 0;
				if (R > 0)
					bkv = STV;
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

		private void MOSONST()
		{
			// The J inputs are already yearly, so they are only divided by 100.
			zre4j = JRE4 / 100;
			zvbezj = JVBEZ / 100;
			jlfreib = JFREIB / 100;
			jlhinzu = JHINZU / 100;
			MRE4();
			MRE4ABZ();
			zre4vp = zre4vp - JRE4ENT / 100;
			MZTABFB();
			vfrbs1 = (anp + fvb + fvbz) * 100;
			MLSTJAHR();
			wvfrbo = (zve - gfb) * 100;
			if (wvfrbo < 0) wvfrbo = 0;
			lstoso = st * 100;
		}

		private void MRE4SONST()
		{
			MRE4();
			// The one-off relief values replace fvb and fvbz before deductions; vfrbs2 is the
			// extra relief over vfrbs1 from MOSONST.
			fvb = fvbso;
			MRE4ABZ();
			zre4vp = zre4vp + MBV / 100 - JRE4ENT / 100 - SONSTENT / 100;
			fvbz = fvbzso;
			MZTABFB();
			vfrbs2 = (anp + fvb + fvbz) * 100 - vfrbs1;
		}

		// Another specific to assessment year
		private void UPTAB23() 
		{
			// gfb = 10,908 "Grenzwert 1"
			if (x < gfb + 1)
			{
				st = 0;
				return;
			}
			// Below 16000 the tax is quadratic in y, e.g. x 12000 gives y 0.1092, rw 1506.93 and
			// st 164; the next zone is quadratic too, then 42% and 45% linear.
			if (x < 16000) // 1st Paragraph
			{
				y = (x - gfb) / 10000;
				y = Math.Floor(y * 1000000) / 1000000;
				rw = y * 979.18M;
				rw = rw + 1400;
				st = Math.Floor(rw * y);
			}
			else if (x < 62810) // 2nd Paragraph
			{
				y = (x - 15999) / 10000;
				y = Math.Floor(y * 1000000) / 1000000;
				rw = y * 192.59M;
				rw = rw + 2397;
				rw = rw * y;
				st = Math.Floor(rw + 966.53M);
			}
			else if (x < 277826) // 3rd Paragraph
			{
				st = Math.Floor(x * 0.42M - 9972.98M);
			}
			else
			{
				st = Math.Floor(x * 0.45M - 18307.73M);
			}
			st *= kztab;
		}
	}
}
