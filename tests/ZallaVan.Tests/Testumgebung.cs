/*
 * Shared helpers for the form tests: one StubServer started on first use and kept for the whole
 * run, settings that point the program at it with old or new API credentials, automatic answering
 * of modal message boxes, and reflection access to private handlers and fields. Tests call
 * Anmelden first, then drive forms through Klick, Aufrufen and Feld. They wrap any step that may
 * show a message in MitMeldungen, which would otherwise block the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NfonStub;

namespace ZallaVan.Tests
{
    // Gemeinsame Testumgebung: ein Stand-in-Server für den ganzen Lauf, Einstellungen, die auf ihn zeigen,
    // und automatisch beantwortete Meldungsfenster.
    public static class Testumgebung
    {
        public const string AltKey = "ALT-K1234-7F3A9C", AltSecret = "k1234-alt-geheim";
        public const string NeuKey = "x-api-k1234-5d2e8b", NeuSecret = "k1234-neu-geheim";
        public const string Anlage = "K1234";

        /// <summary>
        /// Created on the first read of Server and then reused, so every test talks to the same
        /// server and sees what earlier tests left there.
        /// </summary>
        static StubServer server;

        public static StubServer Server
        {
            get
            {
                if (server == null)
                {
                    // Listens on a port from FreePort; BaseUrl and TokenUrl, which Anmelden writes
                    // into the settings, come from this instance.
                    server = new StubServer(StubServer.FreePort());
                    server.Start();
                }
                return server;
            }
        }

        // Einstellungen auf den Stand-in (ohne auf: den gemeinsamen) und ein Konto (alte oder neue API) setzen
        public static StubServer Anmelden(bool neueApi, string anlage = Anlage, StubServer auf = null)
        {
            var s = Properties.Settings.Default;
            auf = auf ?? Server;
            // The old API base URL and the new API host both point at the same server, so one
            // server answers either API generation.
            s.AlteApiBasisUrl = auf.BaseUrl;
            s.NeueApiHost = auf.BaseUrl;
            s.OAuthTokenUrl = auf.TokenUrl;
            s.ApiKey = neueApi ? NeuKey : AltKey;
            s.SecretKey = neueApi ? NeuSecret : AltSecret;
            s.KundenAnlage = anlage;
            // KundenAnlage and SKNummer always get the same account code.
            s.SKNummer = anlage;
            return auf;
        }

        // Führt aktion aus und beantwortet jedes Meldungsfenster mit antwort; liefert die Texte der Meldungen.
        public static List<string> MitMeldungen(Action aktion, DialogResult antwort = DialogResult.OK)
        {
            var texte = new List<string>();
            // A WinForms timer ticks on the UI thread whenever messages are pumped, including
            // inside the modal loop of a shown message box, so every 50 ms it can find and close
            // that box.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Only modal forms whose type is named MessageBoxForm are answered; their text
                    // comes from the private field msgbox_text and is null if that field does not
                    // exist.
                    if (f.Modal && f.GetType().Name == "MessageBoxForm")
                    {
                        texte.Add(f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string);
                        // Setting DialogResult ends the modal loop, so the blocked call inside the
                        // action returns and the action continues.
                        f.DialogResult = antwort;
                    }
                }
            };
            timer.Start();
            // DoEvents processes messages still queued when the action returns, before the timer
            // is stopped and disposed.
            try { aktion(); Application.DoEvents(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texte;
        }

        // Private Methoden und Felder der Formulare aufrufen, wie ihre Ereignisse es tun
        public static object Aufrufen(object ziel, string methode, params object[] args)
        {
            // Finds public or private, instance or static methods by name, because form event
            // handlers are usually private.
            var m = ziel.GetType().GetMethod(methode, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try { return m.Invoke(ziel, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static T Feld<T>(object ziel, string name)
        {
            var f = ziel.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return (T)f.GetValue(ziel);
        }

        public static void Klick(object form, string methode)
        {
            // Passes a null sender and EventArgs.Empty, the argument shape of a Click handler.
            Aufrufen(form, methode, null, EventArgs.Empty);
        }
    }
}
