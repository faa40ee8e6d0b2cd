// Beispiel: jeder der sechs Rechner mit einigen festen Werten.
using System;
using System.Globalization;
using KompaktRechner.Domain;
using KompaktRechner.Rechner.Einkommensteuer;
using KompaktRechner.Rechner.Einkommensteuertarife;
using KompaktRechner.Rechner.Lohnpfändung;
using KompaktRechner.Rechner.Lohnsteuer;
using KompaktRechner.Rechner.Lohnsteuerklassenwahl;
using KompaktRechner.Rechner.Nettolohn;

// Switches the culture to German so every N0, N2, N3 and P2 format below prints a decimal comma
// and point group separators, which is the format the fixed labels in the strings already use.
CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");

// KVZ is given here as a percentage (2.5), while the net wage calculator below takes it as a
// fraction (0.025), as the tests of both calculators also do.
var lohnsteuer = new Lohnsteuerrechner(new LohnsteuerEingabe { Jahr = 2025, Bruttolohn = 3500m, KVZ = 2.5m });
Console.WriteLine($"{Lohnsteuerrechner.Name} 2025, 3.500,00 Euro im Monat");
string[] klassen = { "I", "II", "III", "IV", "V", "VI" };
for (int i = 0; i < 6; i++)
{
    Console.WriteLine($"  StKl {klassen[i],-3} Lohnsteuer {lohnsteuer.Tabelle.Lohnsteuer[i],9:N2}  SolZ {lohnsteuer.Tabelle.Solidaritätszuschlag[i],7:N2}  KiSt 8 % {lohnsteuer.Tabelle.Kirchensteuer[i],7:N2}");
}
// Analyse reports the single class the input stands for, not the whole table, so its total of
// 465.48 equals the class I Lohnsteuer 431.00 plus 8 % church tax 34.48.
Console.WriteLine($"  Analyse StKl I: gesamt {lohnsteuer.Analyse.Gesamt:N2}, Durchschnitt {lohnsteuer.Analyse.Durchschnittsbelastung:P2}, Grenzbelastung {lohnsteuer.Analyse.Grenzbelastung:P2}");

var netto = new Nettolohnrechner(new NettolohnEingabe { Jahr = 2025, Arbeitslohn = 3500m, KVZ = 0.025m, KindergeldZahl = 1 });
Console.WriteLine($"{Nettolohnrechner.Name} 2025, 3.500,00 Euro im Monat, StKl I, ein Kind");
// The contribution arrays are read through the calculator's constants, so ANA picks the employee
// share without depending on the array order.
Console.WriteLine($"  Steuern {netto.SteuernGesamt:N2}, Sozialversicherung Arbeitnehmer {netto.SozialversicherungGesamt[Nettolohnrechner.ANA]:N2}");
Console.WriteLine($"  Netto {netto.Nettobetrag:N2}, Auszahlung mit Kindergeld {netto.Auszahlungsbetrag:N2}, Lohnkosten {netto.Lohnkosten:N2}");

var einkommensteuer = new Einkommensteuerrechner(new EinkommensteuerEingabe
{
    Jahr = 2024,
    ZvEk = 60000m,
    Tarif = Tarif.Splittingtarif,
    KinderFBZahl = 1,
    BetreuFBZahl = 1,
    KindergeldZahl = 1
});
Console.WriteLine($"{Einkommensteuerrechner.Name} 2024, zu versteuerndes Einkommen 60.000,00 Euro, Splittingtarif, ein Kind");
Console.WriteLine($"  Einkommensteuer {einkommensteuer.Einkommensteuer:N2}, SolZ {einkommensteuer.Solidaritätszuschlag:N2}, KiSt {einkommensteuer.Kirchensteuer:N2}");
// Info can run over several lines, so only the text before the first line break is printed. Split
// still yields one element if there is none.
Console.WriteLine($"  {einkommensteuer.Info.Split('\n')[0]}");

// The year 1990 uses a DM tariff with table steps, so TabelleVon and TabelleBis bound the step
// that 30000 falls into: 29970 to 30023 in the tests.
var tarife = new Einkommensteuertarife(new EinkommensteuertarifeEingabe { Jahr = 1990, ZvEk = 30000m });
Console.WriteLine($"{Einkommensteuertarife.Name}: {tarife.Tarifinfo}, zu versteuerndes Einkommen 30.000 DM");
Console.WriteLine($"  Einkommensteuer {tarife.Einkommensteuer:N2} für {tarife.TabelleVon:N0} bis {tarife.TabelleBis:N0}, Grenzbelastung {tarife.Grenzbelastung:P2}");

var wahl = new Lohnsteuerklassenwahl(new LohnsteuerklassenwahlEingabe { Jahr = 2025, Bruttolohn1 = 3500m, KVZ1 = 2.5m, Bruttolohn2 = 2000m, KVZ2 = 2.5m });
Console.WriteLine($"{Lohnsteuerklassenwahl.Name} 2025, Ehegatten mit 3.500,00 und 2.000,00 Euro im Monat");
// The sums are indexed by the combination constants, and F is printed to three places, as the
// tests compare it (0.970).
Console.WriteLine($"  IV/IV {wahl.SteuerbeträgeSumme[Lohnsteuerklassenwahl.IVIV]:N2}, III/V {wahl.SteuerbeträgeSumme[Lohnsteuerklassenwahl.IIIV]:N2}, V/III {wahl.SteuerbeträgeSumme[Lohnsteuerklassenwahl.VIII]:N2}, IV/IV mit Faktor {wahl.F:N3} {wahl.SteuerbeträgeSumme[Lohnsteuerklassenwahl.IVIVFaktor]:N2}");
// GünstigsteKombination holds two labels, spouse 1 first, for example "StKl III" and "StKl V".
Console.WriteLine($"  günstigste Kombination: {wahl.GünstigsteKombination[0]} / {wahl.GünstigsteKombination[1]}");

var pfändung = new Lohnpfändungsrechner(new LohnpfändungEingabe { Arbeitseinkommen = 2500m, AnzahlPersonen = 1 });
Console.WriteLine($"{Lohnpfändungsrechner.Name} {pfändung.Tabelle.Gültigkeit}, Nettolohn 2.500,00 Euro, eine unterhaltsberechtigte Person");
Console.WriteLine($"  pfändbar {pfändung.Pfändbar850ZPO:N2}, unpfändbar {pfändung.Unpfändbar850ZPO:N2}");

try
{
    // 2015 lies before the supported years, and the tests show the constructor rejecting it.
    // Catching ArgumentException also covers ArgumentOutOfRangeException, which the other
    // calculators throw for unknown years.
    lohnsteuer.Jahr = 2015;
}
catch (ArgumentException fehler)
{
    Console.WriteLine($"Lohnsteuer für 2015 abgelehnt: {fehler.Message}");
}
