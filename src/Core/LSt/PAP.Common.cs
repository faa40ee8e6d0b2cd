/*
 * Abstract base for year-specific wage tax calculators, which subclasses complete by implementing
 * LST(), LST(PAPEingabe) and ParameterVersorgungsfreibetrag. Inputs live in protected fields
 * behind public properties, and every input setter immediately reruns LST() on the subclass, so
 * outputs always follow the latest assignment. Results are read back through read-only properties.
 * InternClear zeroes most of the working fields between runs. The static LStWeiche picks and
 * constructs the subclass for a year and variant index, and PAPEingabe bundles all inputs for the
 * single-call LST(PAPEingabe) route.
 */
using System;

namespace KompaktRechner.Core.LSt
{
    public abstract class PAP
    {
        #region constants and fields

        /// <summary>
        /// Input fields, from here through mbv and kvz; each is written by its public property
        /// below, whose setter then reruns LST(). None is reset by InternClear, so an input keeps
        /// its last value across runs until set again.
        /// </summary>
        protected int af;

        protected int ajahr;

        protected int alter1;

        protected decimal entsch;

        /// <summary>
        /// Starts at 0 in a new instance, while PAPEingabe.F defaults to 1; an instance driven only
        /// through the property setters keeps 0 until F is assigned.
        /// </summary>
        protected decimal f;

        protected decimal jfreib;

        protected decimal jhinzu;

        protected decimal jre4;

        protected decimal jre4ent;

        protected decimal jvbez;

        protected int krv;

        /// <summary>
        /// Starts at 0, while PAPEingabe.LZZ defaults to 1, the value of the Jahr constant; nothing
        /// in this class restricts it to the 1 to 4 range of Jahr, Monat, Woche and Tag.
        /// </summary>
        protected int lzz;

        protected decimal lzzfreib;

        protected decimal lzzhinzu;

        protected decimal mbv;

        protected decimal pkpv;

        protected int pkv;

        protected int pva;

        protected int pvs;

        protected int pvz;

        protected decimal kvz;

        protected int r;

        protected decimal re4;

        protected decimal sonstb;

        protected decimal sonstent;

        protected decimal sterbe;

        protected int stkl;

        protected decimal vbez;

        protected decimal vbezm;

        protected decimal vbezs;

        protected decimal vbs;

        protected int vjahr;

        protected decimal vkapa;

        protected decimal vmt;

        protected decimal zkf;

        protected int zmvb;

        /// <summary>
        /// Result fields from bk through vsp, plus zvefaktor, are exposed by the read-only
        /// properties further down; InternClear does not reset any of them, so after a run that
        /// leaves one unassigned it still holds the value from the previous run.
        /// </summary>
        protected decimal bk;

        protected decimal bks;

        protected decimal bkv;

        protected decimal lstlzz;

        protected decimal solzlzz;

        protected decimal solzv;

        protected decimal solzs;

        protected decimal sts;

        protected decimal stv;

        protected decimal vkvlzz;

        protected decimal vkvsonst;

        protected decimal vsp;

        /// <summary>
        /// Exposed through ZVEFAKTOR, but declared among the results and likewise not reset by
        /// InternClear.
        /// </summary>
        protected decimal zvefaktor;

        /// <summary>
        /// The fields vfrb through wvfrbm have no property in this class and are not touched by
        /// InternClear, so they keep whatever a subclass last stored, for example in
        /// ParameterVersorgungsfreibetrag, across every calculation run.
        /// </summary>
        protected decimal vfrb;

        protected decimal vfrbs1;

        protected decimal vfrbs2;

        protected decimal wvfrb;

        protected decimal wvfrbo;

        protected decimal wvfrbm;

        // internal variables
        protected decimal alte;

        /// <summary>
        /// Working fields for one run; InternClear sets all of them to zero except the five tab
        /// arrays, lzz_temp and zmvb_temp. Some of them, alte, fvb, fvbz and lstjahr, double as
        /// results through the ALTE, FVB, FVBZ and LSTJAHR properties, so reading those after
        /// InternClear but before a finished run gives 0.
        /// </summary>
        protected decimal anp;

        protected decimal anteil1;

        protected decimal bmg;

        protected decimal diff;

        protected decimal efa;

        protected decimal fvb;

        protected decimal fvbso;

        protected decimal fvbz;

        protected decimal fvbzso;

        protected decimal gfb;

        protected decimal hbalte;

        protected decimal hfvb;

        protected decimal hfvbz;

        protected decimal hfvbzso;

        protected decimal hoch;

        protected int j;

        protected decimal jbmg;

        protected decimal jlfreib;

        protected decimal jlhinzu;

        protected decimal jw;

        protected decimal jwlsta;

        protected decimal jwlstn;

        protected decimal jwsolza;

        protected decimal jwsolzn;

        protected decimal jwbka;

        protected decimal jwbkn;

        protected int k;

        protected int kennvmt;

        protected decimal kfb;

        protected decimal kvsatzag;

        protected decimal kvsatzan;

        protected int kztab;

        /// <summary>
        /// Declared among the working fields yet exposed by LSTJAHR; unlike the result fields
        /// above, it is zeroed by InternClear.
        /// </summary>
        protected decimal lstjahr;

        protected decimal lst1;

        protected decimal lst2;

        protected decimal lst3;

        protected decimal lstoso;

        protected decimal lstso;

        protected decimal mist;

        protected decimal pvsatzag;

        protected decimal pvsatzan;

        protected decimal rw;

        protected decimal sap;

        protected decimal schleifz;

        protected decimal solzfrei;

        protected decimal solzj;

        protected decimal solzmin;

        protected decimal st;

        protected decimal st1;

        protected decimal st2;

        protected decimal stovmt;

        /// <summary>
        /// The five tab arrays are null until a subclass assigns them and are not cleared by
        /// InternClear, so their contents carry over from run to run.
        /// </summary>
        protected decimal[] tab1;

        protected decimal[] tab2;

        protected decimal[] tab3;

        protected decimal[] tab4;

        protected decimal[] tab5;

        protected decimal vbezb;

        protected decimal vbezbso;

        protected decimal vergl;

        protected decimal vhb;

        protected decimal vkv;

        protected decimal vspn;

        protected decimal vsp1;

        protected decimal vsp2;

        protected decimal vsp3;

        protected decimal w1stkl5;

        protected decimal w2stkl5;

        protected decimal w3stkl5;

        protected decimal x;

        protected decimal y;

        protected decimal zre4;

        protected decimal zre4j;

        protected decimal zre4vmt;

        protected decimal zre4vp;

        protected decimal zre4vpm;

        protected decimal ztabfb;

        protected decimal zvbez;

        protected decimal zvbezj;

        protected decimal zve;

        protected decimal zx;

        protected decimal zzx;

        protected decimal bbgkvpv;

        protected decimal bbgrv;

        protected decimal rvsatzan;

        protected decimal tbsvorv;

        /// <summary>
        /// Three fields share this declaration; all three are zeroed by InternClear.
        /// </summary>
        protected decimal solzsbmg, solzszve, solzvbmg;

        /// <summary>
        /// Neither of these two fields is reset by InternClear, so each keeps its value from one
        /// run to the next.
        /// </summary>
        protected int lzz_temp;

        protected int zmvb_temp;

        #endregion

        #region properties

        /// <summary>
        /// Every input setter follows the same pattern: store the value unchecked, then run the
        /// whole calculation through the subclass's LST(). Setting ten inputs in a row therefore
        /// computes ten times, and outputs read between assignments reflect a mix of old and new
        /// inputs; only the state after the last assignment is complete.
        /// </summary>
        public int AF
        {
            get
            {
                return af;
            }

            set
            {
                af = value;
                this.LST();
            }
        }

        public int AJAHR
        {
            get
            {
                return ajahr;
            }

            set
            {
                ajahr = value;
                this.LST();
            }
        }

        public int ALTER1
        {
            get
            {
                return alter1;
            }

            set
            {
                alter1 = value;
                this.LST();
            }
        }

        public decimal ENTSCH
        {
            get
            {
                return entsch;
            }

            set
            {
                entsch = value;
                this.LST();
            }
        }

        public decimal F
        {
            get
            {
                return f;
            }

            set
            {
                f = value;
                this.LST();
            }
        }

        public decimal JFREIB
        {
            get
            {
                return jfreib;
            }

            set
            {
                jfreib = value;
                this.LST();
            }
        }

        public decimal JHINZU
        {
            get
            {
                return jhinzu;
            }

            set
            {
                jhinzu = value;
                this.LST();
            }
        }

        public decimal JRE4
        {
            get
            {
                return jre4;
            }

            set
            {
                jre4 = value;
                this.LST();
            }
        }

        public decimal JRE4ENT
        {
            get
            {
                return jre4ent;
            }

            set
            {
                jre4ent = value;
                this.LST();
            }
        }

        public decimal JVBEZ
        {
            get
            {
                return jvbez;
            }

            set
            {
                jvbez = value;
                this.LST();
            }
        }

        public int KRV
        {
            get
            {
                return krv;
            }

            set
            {
                krv = value;
                this.LST();
            }
        }

        /// <summary>
        /// Any int is accepted and LST() runs at once with it; the constants Jahr, Monat, Woche and
        /// Tag further down carry 1, 2, 3 and 4.
        /// </summary>
        public int LZZ
        {
            get
            {
                return lzz;
            }

            set
            {
                lzz = value;
                this.LST();
            }
        }

        public decimal LZZFREIB
        {
            get
            {
                return lzzfreib;
            }

            set
            {
                lzzfreib = value;
                this.LST();
            }
        }

        public decimal LZZHINZU
        {
            get
            {
                return lzzhinzu;
            }

            set
            {
                lzzhinzu = value;
                this.LST();
            }
        }

        public decimal PKPV
        {
            get
            {
                return pkpv;
            }

            set
            {
                pkpv = value;
                this.LST();
            }
        }

        public int PKV
        {
            get
            {
                return pkv;
            }

            set
            {
                pkv = value;
                this.LST();
            }
        }

        public int PVA
        {
            get
            {
                return pva;
            }

            set
            {
                pva = value;
                this.LST();
            }
        }

        /// <summary>
        /// KVZ is the only decimal input placed among the int care-insurance flags; its setter
        /// works the same way as the others.
        /// </summary>
        public decimal KVZ
        {
            get
            {
                return kvz;
            }

            set
            {
                kvz = value;
                this.LST();
            }
        }

        public int PVS
        {
            get
            {
                return pvs;
            }

            set
            {
                pvs = value;
                this.LST();
            }
        }

        public int PVZ
        {
            get
            {
                return pvz;
            }

            set
            {
                pvz = value;
                this.LST();
            }
        }

        public int R
        {
            get
            {
                return r;
            }

            set
            {
                r = value;
                this.LST();
            }
        }

        public decimal RE4
        {
            get
            {
                return re4;
            }

            set
            {
                re4 = value;
                this.LST();
            }
        }

        public decimal SONSTB
        {
            get
            {
                return sonstb;
            }

            set
            {
                sonstb = value;
                this.LST();
            }
        }

        public decimal SONSTENT
        {
            get
            {
                return sonstent;
            }

            set
            {
                sonstent = value;
                this.LST();
            }
        }

        public decimal STERBE
        {
            get
            {
                return sterbe;
            }

            set
            {
                sterbe = value;
                this.LST();
            }
        }

        public int STKL
        {
            get
            {
                return stkl;
            }

            set
            {
                stkl = value;
                this.LST();
            }
        }

        public decimal VBEZ
        {
            get
            {
                return vbez;
            }

            set
            {
                vbez = value;
                this.LST();
            }
        }

        public decimal VBEZM
        {
            get
            {
                return vbezm;
            }

            set
            {
                vbezm = value;
                this.LST();
            }
        }

        public decimal VBEZS
        {
            get
            {
                return vbezs;
            }

            set
            {
                vbezs = value;
                this.LST();
            }
        }

        public decimal VBS
        {
            get
            {
                return vbs;
            }

            set
            {
                vbs = value;
                this.LST();
            }
        }

        public int VJAHR
        {
            get
            {
                return vjahr;
            }

            set
            {
                vjahr = value;
                this.LST();
            }
        }

        public decimal VKAPA
        {
            get
            {
                return vkapa;
            }

            set
            {
                vkapa = value;
                this.LST();
            }
        }

        public decimal VMT
        {
            get
            {
                return vmt;
            }

            set
            {
                vmt = value;
                this.LST();
            }
        }

        public decimal ZKF
        {
            get
            {
                return zkf;
            }

            set
            {
                zkf = value;
                this.LST();
            }
        }

        public int ZMVB
        {
            get
            {
                return zmvb;
            }

            set
            {
                zmvb = value;
                this.LST();
            }
        }

        /// <summary>
        /// MBV sits after ZMVB but follows the same store-then-recalculate pattern as every other
        /// input.
        /// </summary>
        public decimal MBV
        {
            get
            {
                return mbv;
            }

            set
            {
                mbv = value;
                this.LST();
            }
        }

        // Outputs

        public decimal ALTE
        {
            // Output getters only return the stored field and never start a calculation, so on a
            // fresh instance, before any LST run, each one returns decimal zero.
            get
            {
                return alte;
            }
        }

        public decimal FVB
        {
            get
            {
                return fvb;
            }
        }

        public decimal FVBZ
        {
            get
            {
                return fvbz;
            }
        }

        public decimal ZVEFAKTOR
        {
            get
            {
                return zvefaktor;
            }
        }

        public decimal LSTJAHR
        {
            get
            {
                return lstjahr;
            }
        }

        public decimal BK
        {
            get
            {
                return bk;
            }
        }

        public decimal BKS
        {
            get
            {
                return bks;
            }
        }

        public decimal BKV
        {
            get
            {
                return bkv;
            }
        }

        /// <summary>
        /// LSTLZZ and SOLZLZZ read through this. but behave like the other output getters.
        /// </summary>
        public decimal LSTLZZ
        {
            get
            {
                return this.lstlzz;
            }
        }

        public decimal SOLZLZZ
        {
            get
            {
                return this.solzlzz;
            }
        }

        public decimal SOLZV
        {
            get
            {
                return solzv;
            }
        }

        public decimal SOLZS
        {
            get
            {
                return solzs;
            }
        }

        public decimal STS
        {
            get
            {
                return sts;
            }
        }

        public decimal STV
        {
            get
            {
                return stv;
            }
        }

        public decimal VKVLZZ
        {
            get
            {
                return vkvlzz;
            }
        }

        public decimal VKVSONST
        {
            get
            {
                return vkvsonst;
            }
        }

        public decimal VSP
        {
            get
            {
                return vsp;
            }
        }
        #endregion

        /// <summary>
        /// These four constants take the values 1 to 4 and are public, so callers can assign them
        /// to LZZ or PAPEingabe.LZZ; Jahr equals the PAPEingabe.LZZ default of 1.
        /// </summary>
        public const int Jahr = 1;

        public const int Monat = 2;

        public const int Woche = 3;

        public const int Tag = 4;

        /// <summary>
        /// The abstract ParameterVersorgungsfreibetrag is called from the base constructor, so the
        /// override runs before the derived constructor's body; it may rely on derived field
        /// initializers, which C# runs first, but not on anything that body assigns.
        /// </summary>
        protected PAP()
        {
            ParameterVersorgungsfreibetrag();
        }

        #region helper methods
        /// <summary>
        /// Gibt die zu einen gegebenen Lohnsteuerjahr gehörende Lohnsteuerklasse zurück
        /// </summary>
        /// <param name="jahr">Lohnsteuerjahr</param>
        /// <param name="index">Nummer des Lohnsteuerprogrammes, falls es zu einem Jahr mehrere Versionen gibt</param>
        /// <returns>Lohnsteuerklasse zu angefordertem Jahr</returns>
        public static PAP LStWeiche(int jahr, int index)
        {
            // Each call builds a new instance, which runs ParameterVersorgungsfreibetrag through
            // the base constructor. For 2016 to 2021 and 2025 the index is ignored, so
            // LStWeiche(2019, 5) returns a PAP2019 just as LStWeiche(2019, 0) does.
            switch (jahr)
            {
                case 2016:
                    return new PAP2016();
                case 2017:
                    return new PAP2017();
                case 2018:
                    return new PAP2018();
                case 2019:
                    return new PAP2019();
                case 2020:
                    return new PAP2020();
                case 2021:
                    return new PAP2021();
                case 2022:
                    // For 2022, 2023 and 2024 only index 0 picks the first class; any other value,
                    // negative ones included, picks the second. For example, LStWeiche(2023, 0)
                    // gives PAP2023P, while LStWeiche(2023, 1) and LStWeiche(2023, -1) both give
                    // PAP2023.
                    switch (index)
                    {
                        case 0:
                            return new PAP2022();
                        default:
                            return new PAP2022Alt();
                    }
                case 2023:
                    switch (index)
                    {
                        case 0:
                            return new PAP2023P();
                        default:
                            return new PAP2023();
                    }
                case 2024:
                    switch (index)
                    {
                        case 0:
                            return new PAP2024Dezember();
                        default:
                            return new PAP2024();
                    }
                case 2025:
                    return new PAP2025();
                // A year outside 2016 to 2025 throws an ArgumentException that does not name the
                // year.
                default:
                    throw new ArgumentException("Fehler: Ungültiges Jahr.");
            }
        }

        /// <summary>
        /// Sets the working fields to zero so one calculation run does not see leftovers from the
        /// previous one. It leaves untouched every input field, the result fields bk through
        /// wvfrbm, the five tab arrays, lzz_temp and zmvb_temp; those keep their values unless the
        /// subclass overwrites them.
        /// </summary>
        protected void InternClear()
        {
            alte = 0;
            anp = 0;
            anteil1 = 0;
            bmg = 0;
            diff = 0;
            efa = 0;
            fvb = 0;
            fvbso = 0;
            fvbz = 0;
            fvbzso = 0;
            hbalte = 0;
            hfvb = 0;
            hfvbz = 0;
            hfvbzso = 0;
            hoch = 0;
            j = 0;
            jbmg = 0;
            jlfreib = 0;
            jlhinzu = 0;
            jw = 0;
            jwlsta = 0;
            jwlstn = 0;
            jwsolza = 0;
            jwsolzn = 0;
            jwbka = 0;
            jwbkn = 0;
            k = 0;
            kennvmt = 0;
            kfb = 0;
            kvsatzag = 0;
            kvsatzan = 0;
            kztab = 0;
            lstjahr = 0;
            lst1 = 0;
            lst2 = 0;
            lst3 = 0;
            lstoso = 0;
            lstso = 0;
            mist = 0;
            pvsatzag = 0;
            pvsatzan = 0;
            rw = 0;
            sap = 0;
            schleifz = 0;
            solzfrei = 0;
            solzj = 0;
            solzmin = 0;
            st = 0;
            st1 = 0;
            st2 = 0;
            stovmt = 0;
            vbezb = 0;
            vbezbso = 0;
            vergl = 0;
            vhb = 0;
            vkv = 0;
            vspn = 0;
            vsp1 = 0;
            vsp2 = 0;
            vsp3 = 0;
            w1stkl5 = 0;
            w2stkl5 = 0;
            w3stkl5 = 0;
            x = 0;
            y = 0;
            zre4 = 0;
            zre4j = 0;
            zre4vmt = 0;
            zre4vp = 0;
            zre4vpm = 0;
            ztabfb = 0;
            zvbez = 0;
            zvbezj = 0;
            zve = 0;
            zx = 0;
            zzx = 0;
            bbgkvpv = 0;
            bbgrv = 0;
            rvsatzan = 0;
            tbsvorv = 0;
            gfb = 0;
            solzsbmg = 0;
            solzszve = 0;
            solzvbmg = 0;
        }
        #endregion

        /// <summary>
        /// Methode, die den Steuerabzug vom Arbeitslohn berechnet.
        /// </summary>
        /// <remarks>
        /// Eingabeparameter und Ausgabe werden in Klassenvariablen gespeichert
        /// </remarks>
        public abstract void LST();

        /// <summary>
        /// Methode, die den Steuerabzug vom Arbeitslohn analog dem Programmablaufplan berechnet.
        /// </summary>
        /// <param name="param">Eingabeparameter</param> 
        public abstract void LST(PAPEingabe param);

        /// <summary>
        /// Called exactly once per instance, from the PAP constructor, before any property setter
        /// can trigger LST(); fields it sets, such as vfrb through wvfrbm, are never cleared
        /// afterwards.
        /// </summary>
        protected abstract void ParameterVersorgungsfreibetrag();
    }

    /// <summary>
    /// Klasse zur sauberen Übergabe der Einstiegsparameter in die PAP-Methode LST(PAPEingabe)
    /// </summary>
    public sealed class PAPEingabe
    {
        #region properties

        /// <summary>
        /// Plain auto-properties: unlike the setters on PAP, assigning one here runs no
        /// calculation, so all inputs can be filled first and handed to LST(PAPEingabe) in one
        /// call. Properties without an initializer start at 0.
        /// </summary>
        public int AF { get; set; }

        public int AJAHR { get; set; }

        public int ALTER1 { get; set; }

        public decimal ENTSCH { get; set; }

        /// <summary>
        /// Defaults to 1, whereas the matching PAP field starts at 0.
        /// </summary>
        public decimal F { get; set; } = Decimal.One;

        public decimal JFREIB { get; set; }

        public decimal JHINZU { get; set; }

        public decimal JRE4 { get; set; }

        public decimal JRE4ENT { get; set; }

        public decimal JVBEZ { get; set; }

        public int KRV { get; set; }

        /// <summary>
        /// Defaults to 1, the value of PAP.Jahr, whereas the matching PAP field starts at 0.
        /// </summary>
        public int LZZ { get; set; } = 1;

        public decimal LZZFREIB { get; set; }

        public decimal LZZHINZU { get; set; }

        /// <summary>
        /// The explicit zero matches the default a decimal property would get anyway.
        /// </summary>
        public decimal MBV { get; set; } = Decimal.Zero;

        public decimal KVZ { get; set; }

        public decimal PKPV { get; set; }

        public int PKV { get; set; }

        public int PVA { get; set; }

        public int PVS { get; set; }

        public int PVZ { get; set; }

        public int R { get; set; }

        public decimal RE4 { get; set; }

        public decimal SONSTB { get; set; }

        public decimal SONSTENT { get; set; }

        public decimal STERBE { get; set; }

        public int STKL { get; set; }

        public decimal VBEZ { get; set; }

        public decimal VBEZM { get; set; }

        public decimal VBEZS { get; set; }

        public decimal VBS { get; set; }

        public int VJAHR { get; set; }

        public decimal VKAPA { get; set; }

        public decimal VMT { get; set; }

        public decimal ZKF { get; set; }

        public int ZMVB { get; set; }
        #endregion
    }
}
