/*
 * Saves a customer's queue services as backup files. It pages through the queue-service list and
 * writes each page's raw JSON to a file. For each queue that has a service number, it saves that
 * queue's detail through FetchAndSaveLink. The fields offset, URLerweiterung, processedLinks and
 * zielzumabarbeiten are shared with the fetch helpers and are set before each call that uses them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp.Pdf.Filters;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace ZallaVan.Module.Backup {
	public partial class Backup : Form {

#region "Warteschlangen"

		public void WarteschlangenAuslesenUndLinksVerarbeiten() {
			try {
				// Anfang Backup
				offset = "0";
				var zaehler = 0;
				int pageSize = 100;
				var zaehlerwarteschlange = 0;
				string queueName = "";

				// 1. Ordner für Sicherung erstellen
				string backupFolder = Path.Combine("Backup", KundenAnlage);
				// The folder path is relative, so it resolves against the process working
				// directory.
				if( !Directory.Exists( backupFolder ) ) {
					Directory.CreateDirectory( backupFolder );
				}
				while( true ) { // 2. Warteschlangen seitenweise auslesen
					// The request path is stored in a field because FetchDataFromApi takes no URL
					// argument.
					URLerweiterung = $"/api/customers/{KundenAnlage}/targets/queue-services?_offset={offset}&_pagesize={pageSize}";
					dynamic jsonObj = FetchDataFromApi<dynamic>();
					if( jsonObj == null || jsonObj.items == null ) break;
					// Gesamtanzahl der Warteschlangen ermitteln
					int total = jsonObj.total;
					// If the API reports a total of 0, the size of the current page is used
					// instead.
					if( total == 0 )
						total = jsonObj.items.Count;
					if( zaehler == 0 ) ShowProgress( "Warteschlangen werden gesichert...", total );
					// Fortschritt zurücksetzen
					SafeInvoke(()=> {
						progressBar.Maximum = total;
						progressBar.Minimum = 0;
						progressBar.Value = 0;
					});
					// Each page gets its own file, named by the page counter; the second page
					// becomes Warteschlangen_1.txt.
					string jsonFileName = $"Warteschlangen_{zaehler}.txt";
					string jsonFilePath = Path.Combine( backupFolder, jsonFileName );
					File.WriteAllText( jsonFilePath, JsonConvert.SerializeObject( jsonObj ) );
					foreach( dynamic item in jsonObj.items ) {
						string queueServiceNumber = null;
						queueName = "";
						// If an entry name repeats, the last matching value wins.
						foreach( dynamic dataEntry in item.data ) {
							if( dataEntry.name == "serviceNumber" ) {
								queueServiceNumber = dataEntry.value;
							}
							if( dataEntry.name == "name" ) {
								queueName = dataEntry.value;
							}
						}
						// Items without a service number are skipped and not counted in the
						// progress.
						if( !string.IsNullOrEmpty( queueServiceNumber ) ) {
							zaehlerwarteschlange++;
							UpdateProgress( zaehlerwarteschlange, "Warteschlange " + queueServiceNumber + " (" + queueName + ") wird gesichert..." );
							// wieder frisches Set
							processedLinks = new HashSet<string>();
							// 3. einzelne Warteschlangen holen
							string urlQueueService = $"/api/customers/{KundenAnlage}/targets/queue-services/{queueServiceNumber}";
							string jsonFilePathWarteschlange = Path.Combine( backupFolder, $"Warteschlange_{queueServiceNumber}.txt" );
							zielzumabarbeiten = queueServiceNumber;
							FetchAndSaveLink( urlQueueService , jsonFilePathWarteschlange ,0, 5 );
						}
					}
					// A short page ends the loop. A page of exactly 100 items triggers one more
					// request.
					if( jsonObj.items.Count < pageSize ) {
						break;
					}
					// The offset is kept as a string, so it is converted to add a page: "0"
					// becomes "100".
					offset = (Convert.ToInt32( offset ) + pageSize).ToString();
					zaehler++;
				}
				// Ende
				HideProgress();
			} catch( Exception ex ) {
				HideProgress();
				MessageBox.Show("Nebenstellen "+ex.Message);
			}
		}
#endregion
	}
}
