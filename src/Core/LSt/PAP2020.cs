/*
 * Computes annual and per-period wage tax, solidarity surcharge and church-tax base from inputs
 * given in hundredths of a euro, working in euros internally. LST(PAPEingabe) copies the inputs
 * into fields, and the parameterless LST then runs a fixed chain of steps. Every step reads and
 * overwrites the same instance fields, so the call order in LST must be kept. MSONST switches the
 * period to yearly and LST restores it at the end. Tax on other and multi-year payments is the
 * difference between two annual runs, one with those payments and one without.
 */
using System;

namespace KompaktRechner.Core.LSt
{
	/// <summary>
	/// Lohnsteuer-Routinen für veranlagungszeitraum 2020.
	/// </summary>
	public sealed class PAP2020 : PAP
	{
		/// <summary>
		/// calls LST.
		/// </summary>
		/// <param name="param">Parameter.</param>
		public override void LST(PAPEingabe param)
		{
			// Copies every input onto the fields the calculation reads, so the parameterless
			// overload can run from the fields alone.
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

			this.LST();
		}

		/// <summary>
		/// Berechnung der Lohnsteuer 2020.
		/// </summary>
		public override void LST()
		{
			this.InternClear();

			this.MPARA();
			this.MRE4JL();
			// MRE4 adds vbezbso to the pension allowances for other payments, and MRE4ABZ
			// subtracts ENTSCH only when kennvmt is 2, so both are zeroed before the main run.
			this.vbezbso = 0;
			this.kennvmt = 0;

			this.MRE4();
			this.MRE4ABZ();

			// MBERECH produces the per-period tax. MSONST and MVMT then reuse the same fields with
			// annual figures for other payments.
			this.MBERECH();
			this.MSONST();
			this.MVMT();

			// MSONST always saves lzz and zmvb before forcing a yearly period, so restoring them
			// here returns both fields to their input values.
			this.lzz = this.lzz_temp;
			this.zmvb = this.zmvb_temp;
		}


		/// <summary>
		/// Spezifische Parameter für 2020.
		/// </summary>
		protected override void ParameterVersorgungsfreibetrag()
		{
			// Index 0 is never read: j and k are clamped to 1..36.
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

			// Indices 2..16 fall by the full step and 17..36 by half of it. For example, tab2[16]
			// = 3000 - 15*120 = 1200, tab2[17] = 1140, and tab5[16] = 1900 - 15*76 = 760.
			for (int i = 2; i < 17; i++)
			{
				tab1[i] = tab1[i - 1] - 0.016m;
				tab2[i] = tab2[i - 1] - 120m;
				tab3[i] = tab3[i - 1] - 36m;
				tab4[i] = tab1[i - 1] - 0.016m;
				tab5[i] = tab5[i - 1] - 76m;
			}

			for (int i = 17; i < 37; i++)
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


		/// <summary>
		/// Paramter für MAIN
		/// </summary>
		private void MPARA()
		{
			// KRV 0 or 1 selects one of two ceilings. For larger KRV these three fields are left
			// unset here, and UPEVP sets vsp1 to 0 without reading them.
			if (this.KRV < 2)
			{
				if (this.KRV == 0) this.bbgrv = 82800m;
				else this.bbgrv = 77400m;

				this.rvsatzan = 0.093m;
				this.tbsvorv = 0.8m;
			}

			this.bbgkvpv = 56250m;
			// kvz is a percentage. For example, kvz 1.1 gives 1.1/2/100 + 0.07 = 0.0755.
			this.kvsatzan = (this.kvz / 2 / 100) + 0.07m;
			this.kvsatzag = 0.0755m;
			if (this.pvs == 1)
			{
				this.pvsatzan = 0.02025m;
				this.pvsatzag = 0.01025m;
			}
			else
			{
				this.pvsatzan = 0.01525m;
				this.pvsatzag = 0.01525m;
			}

			// The extra 0.0025 goes to the employee share only. With pvs 0 and pvz 1 the employee
			// rate becomes 0.01775.
			if (this.pvz == 1)
			{
				this.pvsatzan = this.pvsatzan + 0.0025m;
			}


			this.w1stkl5 = 10898;
			this.w2stkl5 = 28526;
			this.w3stkl5 = 216400;
			this.gfb = 9408;
			// gfb is the tariff's zero bracket limit in UPTAB20. MSOLZ multiplies solzfrei by
			// kztab, so it is reset here on every run.
			this.solzfrei = 972;
		}

		/// <summary>
		/// Ermittlung der Jahresbeträge nach dem Lohnzahlungszeitraum.
		/// </summary>
		private void MRE4JL()
		{
			// Converts each period amount to a yearly euro amount using a factor of 1, 12, 360/7
			// or 360. Example: a weekly RE4 of 70000 gives floor(70000*360/7)/100 = 36000.00.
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
				this.zre4j = Math.Floor(this.RE4 * 360 / 7) / 100;
				this.zvbezj = Math.Floor(this.VBEZ * 360 / 7) / 100;
				this.jlfreib = Math.Floor(this.LZZFREIB * 360 / 7) / 100;
				this.jlhinzu = Math.Floor(this.LZZHINZU * 360 / 7) / 100;
			}
			else
			{
				this.zre4j = this.RE4 * 360 / 100;
				this.zvbezj = this.VBEZ * 360 / 100;
				this.jlfreib = this.LZZFREIB * 360 / 100;
				this.jlhinzu = this.LZZHINZU * 360 / 100;
			}

			// With AF 0 the factor f is 1, so lstjahr = floor(st*f) is the plain tariff.
			if (this.AF == 0)
				this.f = 1;
		}

		/// <summary>
		/// Freibeträge für Versorgungsbezüge.
		/// </summary>
		private void MRE4()
		{
			// With no pension income all four allowances are zero. MRE4ALTE still runs below.
			if (this.zvbezj == 0)
			{
				this.fvbz = 0;
				this.fvb = 0;
				this.fvbzso = 0;
				this.fvbso = 0;
			}
			else
			{
				// Clamps the index to 1..36: a VJAHR before 2006 gives 1, 2020 gives 16, and 2040
				// or later gives 36.
				if (this.VJAHR < 2006)
					this.j = 1;
				else if (this.VJAHR < 2040)
					this.j = this.VJAHR - 2004;
				else
					this.j = 36;

				// For LZZ 1 the maximum and the supplement are prorated by ZMVB months. Example: j
				// 16 and ZMVB 6 give hfvb = 1200/12*6 = 600 and fvbz = ceil(360/12*6) = 180.
				if (this.LZZ == 1)
				{
					this.vbezb = (this.VBEZM * this.ZMVB) + this.VBEZS;
					this.hfvb = (this.tab2[this.j] / 12) * this.ZMVB;
					this.fvbz = Math.Ceiling((this.tab3[this.j] / 12) * this.ZMVB);
				}
				else
				{
					this.vbezb = (this.VBEZM * 12) + this.VBEZS;
					this.hfvb = this.tab2[this.j];
					this.fvbz = this.tab3[this.j];
				}

				// The allowance is a percentage of the yearly base, capped first by hfvb and then
				// by the annual pension zvbezj.
				this.fvb = Math.Ceiling(this.vbezb * this.tab1[this.j] / 100);
				if (this.fvb > this.hfvb)
					this.fvb = this.hfvb;

				if (this.fvb > this.zvbezj)
					this.fvb = this.zvbezj;

				// This variant includes vbezbso and is capped at the full table value, even when
				// the months were prorated above.
				this.fvbso = Math.Ceiling(this.fvb + (this.vbezbso * this.tab1[this.j] / 100));
				if (this.fvbso > this.tab2[this.j])
					this.fvbso = this.tab2[this.j];

				// The supplement may not exceed the pension left over after the allowance.
				this.hfvbzso = ((this.vbezb + this.vbezbso) / 100) - this.fvbso;
				this.fvbzso = Math.Ceiling(this.fvbz + (this.vbezbso / 100));
				if (this.fvbzso > this.hfvbzso)
					this.fvbzso = Math.Ceiling(this.hfvbzso);

				if (this.fvbzso > this.tab3[this.j])
					this.fvbzso = this.tab3[this.j];

				this.hfvbz = (this.vbezb / 100) - this.fvb;
				if (this.fvbz > this.hfvbz)
					this.fvbz = Math.Ceiling(this.hfvbz);
			}
			this.MRE4ALTE();
		}

		/// <summary>
		/// Altersentlastungsbetrag.
		/// </summary>
		private void MRE4ALTE()
		{
			if (this.ALTER1 == 0)
			{
				this.alte = 0;
				return;
			}

			// Uses the same clamp as j, but keyed on AJAHR.
			if (this.AJAHR < 2006)
				this.k = 1;
			else if (this.AJAHR < 2040)
				this.k = this.AJAHR - 2004;
			else
				this.k = 36;


			// The relief applies only to the wage without pension. Example: k 16 gives tab4 0.16
			// and tab5 760, so bmg 10000 gives ceil(1600), which is capped to 760.
			this.bmg = this.zre4j - this.zvbezj;
			this.alte = Math.Ceiling(this.bmg * this.tab4[this.k]);
			this.hbalte = this.tab5[this.k];
			if (this.alte > this.hbalte)
				this.alte = this.hbalte;
		}

		/// <summary>
		/// Abzug der Freibeträge vom Jahresarbeitslohn.
		/// </summary>
		private void MRE4ABZ()
		{
			// Taxable wage after the pension allowance, the age relief and the annual allowance,
			// plus any addition, floored at 0.
			this.zre4 = this.zre4j - this.FVB - this.ALTE - this.jlfreib + this.jlhinzu;
			if (this.zre4 < 0)	
				this.zre4 = 0;

			// zre4vp is the base for the social-insurance deduction. UPEVP and MVSP cap it in
			// place, so every later calculation must rebuild it here first.
			this.zre4vp = this.zre4j;
			if (this.kennvmt == 2)
				this.zre4vp = this.zre4vp - (this.ENTSCH / 100);

			this.zvbez = this.zvbezj - this.FVB;
			if (this.zvbez < 0)
				this.zvbez = 0;
		}

		/// <summary>
		/// Berechnung der Lohnsteuer.
		/// </summary>
		private void MBERECH()
		{
			this.MZTABFB();
			this.vfrb = (this.anp + this.fvb + this.fvbz) * 100;
			this.MLSTJAHR();
			// Records the used part of gfb, in hundredths, when zve exceeds gfb.
			this.wvfrb = (this.zve - this.gfb) * 100;
			if (this.wvfrb < 0)
				this.wvfrb = 0;

			this.lstjahr = Math.Floor(this.st * this.f);
			this.UPLSTLZZ();
			this.UPVKVLZZ();

			// For children, kfb is added to ztabfb and the tax is run again to get jbmg, the base
			// for the surcharge and church tax. lstjahr keeps the result without kfb. MRE4ABZ
			// rebuilds zre4vp, which the first run had capped.
			if (this.zkf > 0)
			{
				this.ztabfb = this.ztabfb + this.kfb;
				this.MRE4ABZ();
				this.MLSTJAHR();
				this.jbmg = Math.Floor(this.st * this.f);
			}
			else
				this.jbmg = this.lstjahr;

			this.MSOLZ();
		}
		/// <summary>
		/// Prozedur zur Ermittlung der nach Steuerklasse abhängigen Freibeträge.
		/// </summary>
		private void MZTABFB()
		{
			// anp adds a pension part of up to 102 and a wage part of up to 1000. Classes 6 and
			// above get neither.
			this.anp = 0;

			// Limits the supplement to the pension left after the allowance, so the subtraction
			// below cannot go negative.
			if (this.zvbez >= 0 && this.zvbez < this.fvbz)
				this.fvbz = this.zvbez;

			if (this.stkl < 6)
			{
				if (this.zvbez > 0)
				{
					if (this.zvbez - this.FVBZ < 102)
						this.anp = Math.Ceiling(this.zvbez - this.FVBZ);
					else
						this.anp = 102;
				}
			}
			else
			{
				this.fvbz = 0;
				this.fvbzso = 0;
			}

			if (this.stkl < 6 && this.zre4 > this.zvbez)
			{
				// Example: zre4 30000 and zvbez 0 add the full 1000. A difference of 600.4 would
				// add ceil(600.4) = 601.
				if (this.zre4 - this.zvbez < 1000)
					this.anp = Math.Ceiling(this.anp + this.zre4 - this.zvbez);
				else
					this.anp = this.anp + 1000;
			}

			// Only class 3 sets kztab 2. UPMLST then halves x, and UPTAB20 doubles the tariff.
			this.kztab = 1;
			switch (this.stkl)
			{
				case 1:
					this.sap = 36;
					this.kfb = this.zkf * 7812;
					break;
				case 2:
					this.efa = 1908;
					this.sap = 36;
					this.kfb = this.zkf * 7812;
					break;
				case 3:
					this.kztab = 2;
					this.sap = 36;
					this.kfb = this.zkf * 7812;
					break;
				case 4:
					this.sap = 36;
					// Class 4 gets half the per-child amount of classes 1 to 3.
					this.kfb = this.zkf * 3906;
					break;
				case 5:
					this.sap = 36;
					this.kfb = 0;
					break;
				case 6:
					this.kfb = 0;
					break;
			}

			// efa is assigned only in the class 2 branch.
			this.ztabfb = this.efa + this.anp + this.sap + this.fvbz;
		}


		/// <summary>
		/// Ermittlung der Jahreslohnsteuer.
		/// </summary>
		private void MLSTJAHR()
		{
			this.UPEVP();

			// When kennvmt is 1, multi-year pay is taxed at five times the extra tax on one fifth
			// of it. Example: a tax of 5000 without it and 5300 with one fifth gives 5000 + 300*5
			// = 6500.
			if (this.kennvmt != 1)
			{
				this.zve = this.zre4 - this.ztabfb - this.vsp;
				this.zve = Math.Floor(this.zve * 100) / 100;
				this.UPMLST();
			}
			else
			{
				this.zve = this.zre4 - this.ztabfb - this.vsp - (this.vmt / 100) - (this.VKAPA / 100);
				this.zve = Math.Floor(this.zve * 100) / 100;

				// If zve is negative without the multi-year pay, a fifth of the whole income is
				// taxed and the result is multiplied by 5.
				if (this.zve < 0)
				{
					this.zve = (this.zve + (this.vmt / 100) + (this.VKAPA / 100)) / 5;
					this.zve = Math.Floor(this.zve * 100) / 100;
					this.UPMLST();
					this.st = this.st * 5;
				}
				else
				{
					this.UPMLST();
					this.stovmt = this.st;
					// (VMT + VKAPA)/500 converts hundredths to euros and takes one fifth in one
					// step.
					this.zve = this.zve + ((this.VMT + this.VKAPA) / 500);
					this.zve = Math.Floor(this.zve * 100) / 100;
					this.UPMLST();
					this.st = ((this.st - this.stovmt) * 5) + this.stovmt;
				}
			}
		}


		/// <summary>
		/// Anteil der Vorsorgepauschale für die Kranken- und Pflegeversicherung
		/// für den maßgeblichen Zahlungszeitraum.
		/// </summary>
		private void UPVKVLZZ()
		{
			this.UPVKV();
			this.jw = this.vkv;
			this.UPANTEIL();
			this.vkvlzz = this.anteil1;
		}

		/// <summary>
		/// Vorsorgepauschale für die Kranken- und Pflegeversicherung bei privat Versicherten.
		/// </summary>
		private void UPVKV()
		{
			// Only private insurance keeps an amount here: the larger of vsp2 and vsp3, in
			// hundredths.
			if (this.PKV > 0)
			{
				if (this.vsp2 > this.vsp3)
					this.vkv = this.vsp2 * 100;
				else
					this.vkv = this.vsp3 * 100;

			}
			else
				this.vkv = 0;
		}

		/// <summary>
		/// Lohnsteuerberechnung für den maßgeblichen Zahlungszeitraum.
		/// </summary>
		private void UPLSTLZZ()
		{
			this.jw = this.LSTJAHR * 100;
			this.UPANTEIL();
			this.lstlzz = this.anteil1;
		}

		/// <summary>
		/// Prozedur zur Eingrenzung des Zu versteuernden Einkommens in den
		/// Grenzen des in der Prozedur Tarifformel nachgebildeten Tarif-
		/// schemas und Aufruf der für die anzuwendende Steuerklasse
		/// maßgeblichen Berechnungsprozedur
		/// </summary>
		private void UPMLST()
		{
			// zvefaktor keeps zve before the clamp. Below 1 the tax is computed on zero.
			this.zvefaktor = this.zve;
			if (this.zve < 1)
			{
				this.zve = 0;
				this.x = 0;
			}
			else
				this.x = Math.Floor(this.zve / this.kztab);

			// Classes 5 and 6 go through MST56. All other classes use the plain tariff.
			if (this.STKL < 5)
				this.UPTAB20();
			else
				this.MST56();
		}


		/// <summary>
		/// Prozedur zur Ermittlung der Vorsorgepauschale im Lohnsteuerverfahren.
		/// </summary>
		private void UPEVP()
		{
			// Ermittlung der Vorsorgepauschale

			// Rentenversicherung
			if (this.KRV > 1)
			{
				// For KRV above 1 there is no pension share.
				this.vsp1 = 0;
			}
			else
			{
				if (this.zre4vp > this.bbgrv)
					this.zre4vp = this.bbgrv;

				// Both steps floor to hundredths. Example: zre4vp 40000 gives 32000, then 0.093 *
				// 32000 = 2976.
				this.vsp1 = Math.Floor(this.tbsvorv * this.zre4vp * 100) / 100;
				this.vsp1 = Math.Floor(this.rvsatzan * this.vsp1 * 100) / 100;
			}

			// Vorsorgepauschale für Kranken- und Pflegeversicherung

			this.vsp2 = Math.Floor(0.12m * this.zre4vp * 100) / 100;

			if (this.STKL == 3)
				this.vhb = 3000;
			else
				this.vhb = 1900;

			if (this.vsp2 > this.vhb)
				this.vsp2 = this.vhb;

			// vspn is compared with the vsp that MVSP returns, and the larger of the two becomes
			// vsp.
			this.vspn = Math.Ceiling(this.vsp1 + this.vsp2);

			// Vergleichsberechnung mit den tatsächlichen Beiträgen zur Kranken- und Pflegeversicherung
			this.MVSP();

			// Vorsorgepauschale
			if (this.vspn > this.VSP)
				this.vsp = this.vspn;
		}

		/// <summary>
		/// Vorsorgepauschale für die Kranken- und Pflegeversicherung (Vergleichsberechnung).
		/// </summary>
		private void MVSP()
		{
			if (this.zre4vp > this.bbgkvpv)
				this.zre4vp = this.bbgkvpv;

			if (this.PKV > 0)
			{
				// Private Krankenversicherung
				if (this.STKL == 6)
				{
					this.vsp3 = 0;
				}
				else
				{
					// PKPV is a monthly amount in hundredths, so times 12 over 100 gives a yearly
					// euro amount. PKV 2 deducts the employer shares worked out from the capped
					// base.
					this.vsp3 = Math.Floor(this.PKPV * 12) / 100;
					if (this.PKV == 2)
					{
						this.vsp3 = Math.Floor((this.vsp3 - (this.zre4vp * (this.kvsatzag + this.pvsatzag))) * 100) / 100;
					}
				}

			}
			else
			{
				// Gesetzliche Krankenversicherung
				this.vsp3 = Math.Floor(this.zre4vp * (this.kvsatzan + this.pvsatzan) * 100) / 100;

			}

			this.vsp = Math.Ceiling(this.vsp3 + this.vsp1);
		}

		/// <summary>
		/// Berechnung Tarifart nach Paragraph 39b Absatz 2 Satz 7 Einkommensteuergesetz
		/// </summary>
		private void MST56()
		{
			// Above w2stkl5, UP56 is fixed at w2stkl5 and each further euro adds 42%, or 45% above
			// w3stkl5. Otherwise the lower of two values is taken: UP56 at zzx, or UP56 at w1stkl5
			// plus 42% of the amount above it.
			this.zzx = this.x;

			if (this.zzx > this.w2stkl5)
			{
				this.zx = this.w2stkl5;
				this.UP56();

				if (this.zzx > this.w3stkl5)
				{
					this.st = Math.Floor(this.st + ((this.w3stkl5 - this.w2stkl5) * 0.42m));
					this.st = Math.Floor(this.st + ((this.zzx - this.w3stkl5) * 0.45m));
				}
				else
				{
					this.st = this.st + ((this.zzx - this.w2stkl5) * 0.42m);
					this.st = Math.Floor(this.st);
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
					this.hoch = Math.Floor(this.st + ((this.zzx - this.w1stkl5) * 0.42m));

					if (this.hoch < this.vergl)
						this.st = this.hoch;
					else
						this.st = this.vergl;
				}
			}
		}

		/// <summary>
		/// Prozedur zur Ermittlung der Lohnsteuer nach § 39b Abs. 2 Satz 7 EStG
		/// </summary>
		private void UP56()
		{
			// Doubles the gap between the tariff at 1.25 and 0.75 times zx, with 14% of zx as the
			// floor. Example: zx 10000 gives tariffs of 525 and 0, so diff is 1050 and mist 1400
			// wins.
			this.x = Math.Floor(this.zx * 1.25m * 100) / 100;
			this.UPTAB20();
			this.st1 = this.st;

			this.x = Math.Floor(this.zx * 0.75m * 100) / 100;
			this.UPTAB20();
			this.st2 = this.st;

			this.diff = (this.st1 - this.st2) * 2;

			this.mist = Math.Floor(this.zx * 0.14m);

			if (this.mist > this.diff)
				this.st = this.mist;
			else
				this.st = this.diff;
		}

		/// <summary>
		/// Solidaritätszuschlag.
		/// </summary>
		private void MSOLZ()
		{
			// Class 3 doubles the threshold, giving 1944.
			this.solzfrei = this.solzfrei * this.kztab;
			if (this.jbmg > this.solzfrei)
			{
				// Takes 5.5% floored to hundredths, capped by 20% of the excess. Example: jbmg
				// 1000 gives 55 against (1000-972)*0.2 = 5.6, so 5.6 is used.
				this.solzj = this.jbmg * 5.5m / 100;
				this.solzj = Math.Floor(this.solzj * 100) / 100;
				this.solzmin = (this.jbmg - this.solzfrei) * 20 / 100;
				if (this.solzmin < this.solzj)
					this.solzj = this.solzmin;

				this.jw = this.solzj * 100;
				this.UPANTEIL();
				this.solzlzz = this.anteil1;
			}
			else
				this.solzlzz = 0;

			if (this.R > 0)
			{
				this.jw = this.jbmg * 100;
				this.UPANTEIL();
				this.bk = this.anteil1;
			}
			else this.bk = 0;
		}


		/// <summary>
		/// Unterprogramm UPANTEIL.
		/// </summary>
		private void UPANTEIL()
		{
			// jw is a yearly amount in hundredths. Periods other than LZZ 1 are divided and
			// floored.
			if (this.LZZ == 1)
				this.anteil1 = this.jw;
			else if (this.LZZ == 2)
			{
				this.anteil1 = this.jw / 12;
				this.anteil1 = Math.Floor(this.anteil1);
			}
			else if (this.LZZ == 3)
			{
				this.anteil1 = this.jw * 7 / 360;
				this.anteil1 = Math.Floor(this.anteil1);
			}
			else if (this.LZZ == 4)
			{
				this.anteil1 = this.jw / 360;
				this.anteil1 = Math.Floor(this.anteil1);
			}
		}

		/// <summary>
		/// Prozedur zur Berechnung der Lohnsteuer für sonstige Bezüge.
		/// </summary>
		private void MSONST()
		{
			// A yearly period makes MRE4 prorate the pension by ZMVB, which becomes 12 months when
			// ZMVB is 0.
			this.lzz_temp = this.LZZ;
			this.lzz = 1;
			this.zmvb_temp = this.zmvb;

			if (this.ZMVB == 0)
				this.zmvb = 12;

			// Without other payments the outputs are zeroed, but MVMT still runs afterwards.
			if (this.SONSTB == 0)
			{
				this.vkvsonst = 0;
				this.lstso = 0;
				this.sts = 0;
				this.solzs = 0;
				this.bks = 0;
				return;
			}

			// MOSONST computes lstoso on the annual wage alone. vkv is read before the payments
			// are added so the difference can be taken below.
			this.MOSONST();
			this.UPVKV();
			this.vkvsonst = this.vkv;
			this.zre4j = Math.Floor(this.JRE4 + this.SONSTB) / 100;
			this.zvbezj = Math.Floor(this.JVBEZ + this.VBS) / 100;
			// STERBE enters MRE4 as vbezbso and raises fvbso and fvbzso.
			this.vbezbso = this.STERBE;
			this.MRE4SONST();
			this.MLSTJAHR();

			this.wvfrbm = (this.zve - this.gfb) * 100;
			if (this.wvfrbm < 0)
				this.wvfrbm = 0;

			this.UPVKV();
			this.vkvsonst = this.vkv - this.VKVSONST;
			this.lstso = this.st * 100;
			// Takes the tax with the payments minus the tax without, times F, cut to whole euros.
			// Example: 650000 - 600000 gives 50000.
			this.sts = Math.Floor((this.lstso - this.lstoso) * this.F / 100) * 100;
			if (this.STS < 0)
				this.sts = 0;

			// Solidaritätszuschlag und Kirchenlohnsteuer für sonstige Bezüge
			this.solzs = Math.Floor((this.STS * 5.5m / 100));
			if (this.R > 0)
				this.bks = this.STS;
			else
				this.bks = 0;
		}

		/// <summary>
		/// Prozedur zur Berechnung der Vergütung für mehrjährige Tätigkeit.
		/// </summary>
		private void MVMT()
		{
			if (this.VKAPA < 0)
				this.vkapa = 0;

			if ((this.VMT + this.VKAPA) > 0)
			{
				// zusätzliche Berechnung ohne mehrjährige Tätigkeit und Kapitalauszahlung
				if (this.lstso == 0)
				{
					// sonstige Bezüge (ohne 23b, 24, 34 EStG)
					this.MOSONST();
					this.lst1 = this.lstoso;
				}
				else
					this.lst1 = this.lstso;

				// sonstige Bezüge inklusive mehrjährige Tätigkeit
				this.vbezbso = this.STERBE + this.VKAPA;
				this.zre4j = Math.Floor((this.JRE4 + this.SONSTB + this.VMT + this.VKAPA)) / 100;
				this.zvbezj = Math.Floor((this.JVBEZ + this.VBS + this.VKAPA)) / 100;
				// kennvmt 2 makes MRE4ABZ subtract ENTSCH while the full inclusion is computed as
				// lst3.
				this.kennvmt = 2;
				this.MRE4SONST();
				this.MLSTJAHR();
				this.lst3 = this.st * 100;
				this.MRE4ABZ();
				this.zre4vp = this.zre4vp - (this.JRE4ENT / 100) - (this.SONSTENT / 100);
				// Runs a second pass with the fifth rule. The extra tax is the smaller of the two
				// differences from lst1, set to 0 if negative, and otherwise multiplied by F and
				// cut to whole euros.
				this.kennvmt = 1;
				this.MLSTJAHR();
				this.lst2 = this.st * 100;
				this.stv = this.lst2 - this.lst1;
				this.lst3 = this.lst3 - this.lst1;

				if (this.lst3 < this.STV)
					this.stv = this.lst3;

				if (this.STV < 0)
					this.stv = 0;
				else
				{
					this.stv = this.STV * this.F;
					this.stv = Math.Floor(this.STV / 100) * 100;
				}

				this.solzv = Math.Floor((this.STV * 5.5m / 100));
				if (this.R > 0)
				{
					this.bkv = this.STV;
				}
				else this.bkv = 0;
			}
			else
			{
				this.stv = 0;
				this.solzv = 0;
				this.bkv = 0;
			}
		}

		/// <summary>
		/// Berechnung der Jahreslohnsteuer ohne sonstige Bezüge.
		/// </summary>
		private void MOSONST()
		{
			// Yearly values come directly from the J inputs, not from the annualised period
			// values.
			this.zre4j = this.JRE4 / 100;
			this.zvbezj = this.JVBEZ / 100;
			this.jlfreib = this.JFREIB / 100;
			this.jlhinzu = this.JHINZU / 100;

			this.MRE4();
			this.MRE4ABZ();
			this.zre4vp = this.zre4vp - (this.JRE4ENT / 100);
			this.MZTABFB();
			// MRE4SONST later subtracts vfrbs1, and each of its callers runs MOSONST first.
			this.vfrbs1 = (this.anp + this.fvb + this.fvbz) * 100;
			this.MLSTJAHR();
			this.wvfrbo = (this.zve - this.gfb) * 100;
			if (this.wvfrbo < 0)
				this.wvfrbo = 0;

			this.lstoso = this.st * 100;

		}

		/// <summary>
		/// Ermittlung der Freibeträge und des Jahresarbeitslohns
		/// unter Einbeziehung der sonstigen Bezüge.
		/// </summary>
		private void MRE4SONST()
		{
			// MRE4ABZ and MZTABFB must see the variants that include other payments, so they
			// replace fvb and fvbz before those calls.
			this.MRE4();
			this.fvb = this.fvbso;
			this.MRE4ABZ();
			this.zre4vp = this.zre4vp - (this.JRE4ENT / 100) - (this.SONSTENT / 100);
			this.fvbz = this.fvbzso;
			this.MZTABFB();
			this.vfrbs2 = ((this.anp + this.fvb + this.fvbz) * 100) - this.vfrbs1;
		}


		/// <summary>
		/// Prozedur zur Berechnung der tariflichen Einkommensteuer.
		/// </summary>
		private void UPTAB20()
		{
			// The tariff has zones split at gfb, 14533, 57052 and 270501. Example: x 60000 gives
			// floor(25200 - 8963.74) = 16236.
			if (this.x < this.gfb + 1)
				this.st = 0;
			else if (this.x < 14533)
			{
				this.y = (this.x - this.gfb) / 10000;
				this.y = Math.Floor(this.y * 1000000) / 1000000;
				this.rw = this.y * 972.87m;
				this.rw = this.rw + 1400;
				this.st = Math.Floor(this.rw * this.y);
			}
			else if (this.x < 57052)
			{
				this.y = (this.x - 14532) / 10000;
				this.y = Math.Floor(this.y * 1000000) / 1000000;
				this.rw = this.y * 212.02m;
				this.rw = this.rw + 2397;
				this.rw = this.rw * this.y;
				this.st = Math.Floor(this.rw + 972.79m);
			}
			else if (this.x < 270501)
				this.st = Math.Floor((this.x * 0.42m) - 8963.74m);
			else
				this.st = Math.Floor((this.x * 0.45m) - 17078.74m);

			// For class 3, x was halved in UPMLST, so doubling here applies the tariff to each
			// half.
			this.st = this.st * this.kztab;
		}
	}
}
