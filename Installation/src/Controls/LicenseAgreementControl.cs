/*
 * Shows licence terms as a wizard page, in one read-only rich text box that fills the control and
 * starts with built-in text. The LicenseAgreement property reads or replaces that text, and the
 * host calls Activated whenever the page is shown so the box's focus target follows
 * InstallationHelper.DefaultControl.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Se.AlteTec.Installation;

namespace Installation.Controls 
{
	/// <summary>
	/// Wizard page that shows the licence terms in a read-only box with clickable links.
	/// </summary>
	public class LicenseAgreementControl : System.Windows.Forms.UserControl
	{
		private InformationRichTextBox rtb_licenseMessage;
		/// <summary>
		/// Setting this replaces the built-in licence text.
		/// </summary>
		public string LicenseAgreement
		{
			get
			{
				return rtb_licenseMessage.Text;
			}
			set
			{
				rtb_licenseMessage.Text=value;
			}
		}

		/// <summary>
		/// Passing null means the control joins no container and is owned only by whatever parent
		/// form adds it.
		/// </summary>
		public LicenseAgreementControl() : this( null )
		{
		}

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// A non-null container takes the control in, so disposing the container also disposes this
		/// page.
		/// </summary>
		public LicenseAgreementControl(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			if( container != null )
				container.Add(this);

			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rtb_licenseMessage = new global::Installation.Controls.InformationRichTextBox();
			this.SuspendLayout();
			// 
			// rtb_licenseMessage
			// 
			this.rtb_licenseMessage.DefaultFocusControl = null;
			this.rtb_licenseMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtb_licenseMessage.Location = new System.Drawing.Point(0, 0);
			this.rtb_licenseMessage.Name = "rtb_licenseMessage";
			this.rtb_licenseMessage.ReadOnly = true;
			this.rtb_licenseMessage.Size = new System.Drawing.Size(560, 272);
			this.rtb_licenseMessage.TabIndex = 14;
			this.rtb_licenseMessage.Text = "LICENSVILLKOR FÖR QUASARO, EPiSERVER 4.0x PROFESSIONAL™ VERSIONENVIKTIGT. LÄS" +
				" IGENOM DE ALLMÄNNA VILLKOREN FÖR LICENSAVTALET NEDAN INNAN DU INSTALLERAR OCH A" +
				"NVÄNDER PROGRAMMET. GENOM ATT DU INSTALLERAR, FRAMSTÄLLER EXEMPLAR AV, LADDAR NED" +
				", HAR TILLGÅNG TILL ELLER PÅ ANNAT SÄTT ANVÄNDER PROGRAMVARAN, ACCEPTERAR DU NEDAN" +
				"STÅENDE LICENSVILLKOR OCH DETTA LICENSAVTAL BLIR DÄRIGENOM BINDANDE. OM DU INTE AC" +
				"CEPTERAR NÅGOT VILLKOR RETURNERAR DU PROGRAMMET TILL DET FÖRETAG DÄR DU FICK DET M" +
				"OT FULL ERSÄTTNING FÖR LICENSAVGIFTEN OCH ÅTERGÅNG AV KÖPET.Detta slutanvändaravta" +
				"l (\"Avtalet\") är ett bindande avtal mellan slutanvändaren (\"Licenstagaren\") och Me" +
				"ridium Welnotra AB (\"Ägaren\"). Avtalet reglerar installation och bruk av mjukvara id" +
				"entifierad ovan och inkluderar därmed programvara och eventuellt tillhörande medie" +
				"r, skriftligt material och \"online-\" eller elektronisk dokumentation (\"Programva" +
				"ran\"). Programvaran omfattar även eventuella uppdateringar och tillägg till den urs" +
				"prungliga Programvaran som tillhandahållits av Ägaren.Programvaran kan anpassas och" +
				" vidareutvecklas. Sådan vidareutveckling skall bara göras av en av Ägaren auktorise" +
				"rad utvecklare. Sådan utvecklare benämns i detta avtal \"Licensgivare\". Vidareutveck" +
				"ling och anpassning som tillhandahålls tillsammans med eller i anslutning till Pro" +
				"gramvaran skall regleras i särskilt avtal.Licenstagarens rättigheter och skyldighet" +
				"er specificeras nedan och omfattar endast installation och användning av Programvar" +
				"an enligt detta Avtal. Programvaran säljs inte, den licensieras. Äganderätten och s" +
				"amtliga ej uttryckligen upplåtna rättigheter till Programvaran kvarstår hos Ägaren" +
				". Programvaran skyddas av upphovsrättslagstiftning och internationella upphovsrätt" +
				"skonventioner samt andra immaterialrättsliga lagar och konventioner\n\n1.LICENSEN" +
				"S OMFATTNING \n\nDenna licens ger Licenstagaren rätt att - installera, använda, " +
				"ha tillgång till, visa, köra eller på annat sätt interaktivt arbeta med ett exempl" +
				"ar av Programvaran, på en enskild dator, nätverksserver eller arbetsstation.För d" +
				"et fall att Programvaran tillhandahållits utan att vara fixerad till ett media, får" +
				" Licenstagaren skapa en säkerhetskopia för arkiveringsändamål. Ägaren förbehåller s" +
				"ig samtliga rättigheter som inte uttryckligen beviljas.Programvaran kan anpassas oc" +
				"h vidareutvecklas av en av Ägaren auktoriseradutvecklare. Sådan utvecklare benämns " +
				"i detta avtal \"Licensgivare\". Ansvar och rättigheter vid vidareutveckling och anpa" +
				"ssning av Programvaran skall regleras i särskilt avtal mellan Licenstagare och Lice" +
				"nsgivare. I händelse av att sådant avtal ej träffats eller kommit till stånd, gäller" +
				" att Licenstagaren endast har rätt att installera och använda en sådan utveckling i" +
				" enlighet med detta avtal.2.KORT BESKRIVNING AV RÄTTIGHETER + BEGRÄNSNINGAR- Licenst" +
				"agaren får ej hyra ut, leasa ut, låna ut, distribuera, återförsälja, vidareförsälja" +
				" eller annars tillhandahålla Programvaran till annan mot eller utan ersättning anna" +
				"t än som en del av en fullständig överlåtelse av Programvaran.- Licenstagaren har i" +
				"nte, förutom vad som är uttryckligen tillåtet enligt lag, rätt att förändra, deko" +
				"mpilera eller på annat sätt utnyttja koden till Programvaran. Den första Licenstage" +
				"ren av Programvaran har rätt att endast en gång göra en permanent överlåtelse av de" +
				"tta Avtal och denna Programvara direkt till en slutanvändare. Denna överlåtelse må" +
				"ste innehålla hela Programvaran (inklusive samtliga komponenter, media och skriftli" +
				"gt material, eventuella uppgraderingar) och köparen måste uttryckligen och skriftli" +
				"gen acceptera detta Avtal. Programvaran kan innehålla teknologi som gör det möjligt" +
				" att dela applikationer mellan två eller fler datorer, även om applikationen endas" +
				"t är installerad på en av datorerna. Licenstagaren har rätt att använda denna tekno" +
				"logi, i enlighet med licens, tillsammans med Ägarens och Microsofts applikationspro" +
				"dukter för flerpartskonferenser. 3.UPPSÄGNINGDetta Avtal gäller tills det att det s" +
				"ägs upp. Licenstagaren kan säga upp Avtalet när som helst. Avtalet upphör automatis" +
				"kt att gälla, utan underrättelse, om Licenstagaren bryter mot något av villkoren i de" +
				"tta Avtal. I båda fall måste Licenstagaren förstöra samtliga exemplar av Programvara" +
				"n och samtliga dess komponenter. 4.UPPHOVSRÄTT & IMMATERIALRÄTTÄgande-, varumärkes- oc" +
				"h upphovsrättigheter till Programvaran  (inklusive, men utan begränsning till, avbild" +
				"er, animationer, text och tillbehörsprogram (\"applets\") som inarbetats i Programvara" +
				"n), medföljande skriftligt material och eventuella exemplar av  Programvaran, tillko" +
				"mmer Ägaren. Äganderätten och immaterialrättigheterna till det innehåll som Licenstag" +
				"aren kan få tillgång till genom användning av Programvaran, tillkommer respektive ä" +
				"gare av innehållet och kan vara skyddat av upphovsrättslig lagstiftning eller andra " +
				"immaterialrättsliga lagar och konventioner. Detta Avtal beviljar Licenstagaren inte " +
				"några rättigheter att använda sådant innehåll.5.ANMÄRKNING OM SÄKERHETVid användning" +
				" av Internet bör Licenstagaren särskilt uppmärksamma säkerhetsaspekterna. Säkerhets" +
				"hål kan finnas eller upptäckas i standardprogram. Detta är särskilt vanligt i markna" +
				"dsdominerande applikationer och plattformar. Ägaren och Licensgivaren uppmanar därfö" +
				"r Licenstagaren att noga följa upp och bevaka utvecklingen på området, för att kunn" +
				"a förebygga och säkerställa säkerheten vid användning av Programvaran.Små fel eller " +
				"misstag vid konfigurering och/eller installation kan förorsaka eller resultera i sä" +
				"kerhetsproblem.INTE UNDER NÅGRA OMSTÄNDIGHETER, INKLUSIVE OAKTSAMHET, SKALL ÄGARE ELL" +
				"ER LICENSGIVARE ANSES ERSÄTTNINGSSKYLDIGA FÖR DIREKTA ELLER INDIREKTA SKADOR SOM FÖ" +
				"LJER FRÅN ANVÄNDANDE ELLER OFÖRMÅGA ATT KUNNA ANVÄNDA PROGRAMVARAN. DETTA GÄLLER ÄVEN" +
				" OM ÄGAREN ELLER LICENSGIVAREN SKULLE HA INFORMERATS OM MÖJLIGHETEN TILL SÅDANA SAM" +
				"BAND. Denna fördelning av risken reflekteras i priset för licensen. Inte i något fa" +
				"ll ska ersättning kunna överstiga kostnaden för Programvaran.6.BEGRÄNSAD GARANTI Lic" +
				"enstagaren åtar sig att innan installation och användning av Programvaran genomföra" +
				" kontroll av funktionalitet, prestanda och kvalitet. Fel och brister kan inte uteslu" +
				"tas i Programvaran, och Licenstagaren är införstådd med att all installationoch anvä" +
				"ndning  sker på Licenstagarens risk. ÄGARE OCH LICENSGIVARE ÅTAR SIG INGA DIREKTA E" +
				"LLER INDIREKTA GARANTIÅTAGANDEN BETRÄFFANDE SÄLJBARHET ELLER LÄMPLIGHET FÖR SÄRSKILD" +
				"A ÄNDAMÅL. SKULLE PROGRAMVARAN VISA SIG HA DEFEKTER MÅSTE LICENSTAGAREN STÅ FÖR HELA" +
				" KOSTNADEN FÖR NÖDVÄNDIG SERVICE, REPARATION OCH  KORRIGERING. ÄGARE, LICENSGIVARE, D" +
				"ISTRIBUTÖR OCH ÅTERFÖRSÄLJARE GARANTERAR DÄRMED INTE ATT PROGRAMVARAN KOMMER ATT SV" +
				"ARA UPP MOT LICENSTAGARENS ÖNSKEMÅL, ELLER ATT DET KOMMER ATTFUNGERA UTAN AVBROTT, S" +
				"ÄKERT ELLER FELFRITT ELLER ATT BRISTER KOMMERATT KORRIGERAS.Förtydligande: EPiServer" +
				" installeras tillsammans med programvaror från Microsoft. ElektroPosts begränsade g" +
				"aranti motsvarar därför de garantier Microsoft har för sina programvaror.7.BEGRÄNSAD" +
				" SKADESTÅNDSSKYLDIGHETINTE UNDER NÅGRA OMSTÄNDIGHETER SKALL ÄGARE, LICENSGIVARE ELL" +
				"ER LEVERANTÖR BLI ELLER ANSES ERSÄTTNINGSSKYLDIGA FÖR SKADOR, INKLUSIVE DIREKTA OCH " +
				"INDIREKTA UTGIFTER, FÖRLORAD INTÄKT, KAPITALFÖRLUST ELLER ANDRA SKADOR SOM HAR UPPST" +
				"ÅTT VID ANVÄNDNING AV ELLER OFÖRMÅGA ATT ANVÄNDA PROGRAMVARAN. Denna allokering av " +
				"risk reflekteras i priset för licensen att använda Programvaran. Inte i något fall s" +
				"kall ersättningen kunna överstiga kostnaden för denna licens.8.SUPPORTIngen support, " +
				"uppgraderingar eller uppdateringar tillhandahålls under detta avtal. Support av Pro" +
				"gramvaran tillhandahålls inte av Ägaren, eller bolag ingående eller relaterade till " +
				"Ägaren. Licenstagaren hänvisas till dokumentation och till Licensgivarens support.9" +
				".LAGVAL + TVISTELÖSNINGTvist avseende giltighet, tolkning, tillämplighet eller till" +
				"ämpning av detta avtal samt därur härflytande rättsförhållanden skall slutligt avgö" +
				"ras enligt förenklat skiljeförfarande. Skiljeförfarandet skall äga rum i Sverige. V" +
				"id tolkning av detta avtal skall svensk lag tillämpas. 10.ÖVRIGTDetta Avtal konstit" +
				"uerar hela avtalet och alla överenskommelser mellan parterna samt ersätter alla tid" +
				"igare förhandlingar, åtaganden och skrivelser i anslutning därtill.Ändringar eller t" +
				"illägg till detta avtal skall för att vara gällande mellan parterna ske i skriftlig " +
				"form.Om Licenstagaren har frågor om detta Avtal eller i övrigt önskar kontakt med Ä" +
				"garen ombeds denne kontakta AlteTec AB/ Exempelgatan 1/ 123 45 Exempelstad" +
				"/ Sweden, phone +46 (0)000 00 00 00, fax +46 (0)000 00 00 01, mailto:licensing@vend" +
				"or.example.";
			// 
			// LicenseAgreementControl
			// 
			this.Controls.Add(this.rtb_licenseMessage);
			this.Name = "LicenseAgreementControl";
			this.Size = new System.Drawing.Size(560, 272);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Sets the focus target on each activation, so a click in the terms returns focus to
		/// InstallationHelper.DefaultControl.
		/// </summary>
		public void Activated()
		{
			// The value is read at call time, so a later change to DefaultControl takes effect
			// only on the next activation.
			rtb_licenseMessage.DefaultFocusControl=InstallationHelper.DefaultControl;
		}
	}
}
