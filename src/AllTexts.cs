/*
 * Holds one fixed, ordered list of text keys and labels in a single static string array on a
 * MonoBehaviour subclass. The entries include dialogue line identifiers, scene, title and save
 * labels, item, weapon, skill and enemy names, and menu words. No method is declared here: the
 * code only builds the array and exposes it. The array is created once, when the type is
 * initialized, and every piece of code that names the field shares it. A change made through the
 * field is therefore seen by all of that code.
 */
using UnityEngine;

/// <summary>
/// The class derives from MonoBehaviour but declares no instance fields or methods. Its only member
/// is static, so AllTexts.stringCode can be read without any AllTexts component in a scene.
/// Attaching the component to an object adds no per-instance data.
/// </summary>
public class AllTexts : MonoBehaviour {

		/// <summary>
		/// Each entry's index is its position in this initializer, counting from 0. For example,
		/// "Ergo" is 0, "Bearer" is 1, the six BOSQUENOCHE entries are 2 to 7 and "Red Lady" is 8.
		/// Inserting one string before "Red Lady" moves it and every later entry up by one, while
		/// appending at the end keeps existing indices. Some values appear more than once, such as
		/// "Gladius", "Folklore" and "Unknown", so a search by value like Array.IndexOf returns
		/// only the first match. "Ergo’s Fragment" uses a typographic apostrophe, so it does not
		/// equal the same text typed with a straight one. The field is public, static and not
		/// readonly, so any code can replace the array or its elements.
		/// </summary>
		public static string[] stringCode = new string[] {
		//- Proper Nouns
			"Ergo", "Bearer",
			"BOSQUENOCHE_01", "BOSQUENOCHE_02", "BOSQUENOCHE_03", "BOSQUENOCHE_04", "BOSQUENOCHE_05", "BOSQUENOCHE_06",
			"Red Lady", 

		//extarcane
			"extarcane1",
			"extarcane2",
			"extarcane3",
			"extarcane4",
			"extarcane5",
			"extarcane6",
			"extarcane7",
			"extarcane8",
			"extarcane9",
			"extarcane10",
			"extarcane11",
			"extarcane12",
			"extarcane13",
			"extarcane14",
			"extarcane15",
			"extarcane16",
			"extarcane17",
			"extarcane18",
			"extarcane19",
			"extarcane20",
			"Nameless",

			//Memorias Extarcane
			"extarcane13b",
			"extarcane4b",
			"extarcane12b",

			//2do nivel extarcane
			"dodgeAlert",
			"inicio2",
			"inicio3",
			"inicio4",
			"inicio5",
			"inicio6",
			"inicio7",

			//city text
			"city1", "city2", "city3", "city4", "city5", "city6", "city7", "city8", "city9", "city10",
			// name of the moves for the memory menu dont change the order
			"None",
			"idle","run","fly","dodge","dodgefloor","land",
			"diveattackend","hardhurt","hardhurtfloor","minorhurt","beam2","launcher",
			"assaultbegin","beam1","chargemove","powerup","teleport","buffspellbegin",
			"strongattack","hardattack","diveattackbegin","airmulticombo","airbeam","megaclaw",
			"beam","chargeup","powerup2begin","beamattack2","areaclaw","airmtcbegin",
			"void","ultimate","newair","TUTORIAL1","TUTORIAL2","TUTORIAL3","TUTORIAL4","TUTORIAL5","TUTORIAL6",
			"obtained","UseKey","DontFree","COMENTPORTAL",

			"BOSQUEAGUA","BOSQUERASTRO1","CIUDADPOSTCOMBATE1", "CIUDADPOSTCOMBATE2", "CIUDADPOSTCOMBATE3", "CIUDADPOSTCOMBATE4",

			//player menu
			"Memories","Items","heal","summon","jumptp","relauncher",
			"InteractExamine","InteractTalk","InteractUse",
			"beam3",
			"bosque1",
			//memorias Montanas
			"TUTORIAL10", "TUTORIAL11", "TUTORIAL12",


			//Weapon Name
			"Espada Imperial", "Gladius", "Demon Katana", "Bone Katana", "Durandal", "White Serpent", "Gae Bolg", "Vitra", 
			"Sivah", "Kuol", "Dux", "Filen", "Olguiol", "Kurotsuki", "Cerberus", "Silver", 
			"Ifrid Staff", "Genma Dagger", "Hypnos", "Spring Envy", "Igniting Glare", "Lawgiver Dagger", "Old One Weapon", "Kusanagi No Kiba", 
			"Ifrid", "Dulhadal", "Aegis", "Dark Omen", "Aldebaran", "Ice Queen", "Vara de Pertho", "Thanathos", 
			"Angelus", "Dream Mirror", "Queen Azazel", "Ceridwen", "Dark Candle", "Eternal Sands", "Nekomusume", "Nature Bell",
			"Nine Lifes", "Chronos", "Blue Fire", "Gnome Mask", "Naga Flute", "Angelus Shard", "Slave Chain", "Ring1",
			"Ring2", "Ring3", "Ring4", "Ring5", "Ring6", "Ring7", "Ring8", "Broche1",
			"Broche2", "Broche3", "Broche4", "Broche5", "Broche6", "Broche7", "PotionTest",
			// dialogos mansion
			"arcwake1", "arcwake2", "arcwake3", "arcwake4", "arcwake5", "arcwake6", "arcwake7", "arcwake8", "arcwake9", "arcwake10",
			"arcwake11", "arcwake12", "arcwake13", "arcwake14", "arcwake15", "arcwake16", "arcwake17", "arcwake18", "arcwake19", "arcwake20",

			// Memories Zero 
			"zero1", "zero2", "zero3", "zero4", "zero5", "zero6", "zero7", "zero8", "zero9", "zero10",
			"zero11", "zero12", "zero13", "zero14", "zero15", "zero16", "zero17", "zero18", "zero19", "zero20",
			"zero21", "zero22", "zero23", "zero24", "zero25", "zero26", "zero27", "zero28", "zero29",
			// Memories Peak
			"prisonwanderer1", "prisonwanderer2", "prisonwanderer3", "prisonwanderer4", "prisonwanderer5", 
			"prisonwanderer6", "prisonwanderer7", "prisonwanderer8", "Zero",

			// Memories Temple of Nascal
			"MemoriasNascal1Tittle", "MemoriasNascal2Tittle", "MemoriasNascal3Tittle", "MemoriasNascal4Tittle", "MemoriasNascal5Tittle",
			"MemoriasNascal1", "MemoriasNascal2", "MemoriasNascal3", "MemoriasNascal4", "MemoriasNascal5",


			//Nascal_Fight temple
			"Elienai",
			// Diálogos de Elienai
			"EliAparece1", "EliAparece2", "EliAparece3", "EliAparece4", "EliAparece5", "EliAparece6", "EliAparece7", "EliAparece8",
			
			"Elicut1_1", "Elicut1_2", "Elicut1_3", "Elicut1_4", "Elicut1_5", "Elicut1_6", "Elicut1_7", "Elicut1_8", "Elicut1_9", "Elicut1_10",
			"Elicut1_11", "Elicut1_12", "Elicut1_13", "Elicut1_14", "Elicut1_15", "Elicut1_16", "Elicut1_17", "Elicut1_18", "Elicut1_19", "Elicut1_20",
			"Elicut1_21", "Elicut1_22", "Elicut1_23", "Elicut1_24", "Elicut1_25", "Elicut1_26", "Elicut1_27", "Elicut1_28", "Elicut1_29", "Elicut1_30",
			"Elicut1_31", "Elicut1_32", "Elicut1_33", "Elicut1_34", "Elicut1_35", "Elicut1_36", "Elicut1_37", "Elicut1_38", "Elicut1_39", "Elicut1_40",

			// Objetos Nascal
			"PrisonKey", "NascalFragment",

			// Next floor
			"BirdMask", "MonsterMask", "GhostMask", "StrangeMask", "CatMask", "HelmetMask", "DemonBirdMask", "TheaterMask", "TribalMask",
			"TheGreatest", "TheOnly", "ThePlace", "TheSister", "TheTrue", "???",

			"CutNascal1", "CutNascal2", "CutNascal3", "CutNascal4",
			"CutNascal5", "CutNascal6", "CutNascal7", "CutNascal8", 
			"CutNascal9", "CutNascal10", "CutNascal11", 

			"Nascal", 
			"Velezcut1", "Velezcut2", "Velezcut3", "Velezcut4", "Velezcut5",
			"Velezcut6", "Velezcut7", "Velezcut8", "Velezcut9",

			"askvelez1", "askvelez1a", "askvelez1b",
			"askvelez2", "askvelez2a", "askvelez2b", "askvelez2c",
			"askvelez3", "askvelez3a", "askvelez3b", "askvelez3c",
			"askvelez4", "askvelez4a", "askvelez4b",
			"askvelez5", "askvelez5a", "askvelez5b",
			"askvelez6", "askvelez6a", "askvelez6b",

			// dialogos de espadas
			"gladiusdesc",

			// Diálogos de romeo
			"Romeo",
			"Romeocut1_1", "Romeocut1_2", "Romeocut1_3", "Romeocut1_4", "Romeocut1_5", "Romeocut1_6", "Romeocut1_7", "Romeocut1_8",
			"Romeocut1_9", "Romeocut1_10", "Romeocut1_11", "Romeocut1_12", "Romeocut1_13", "Romeocut1_14", "Romeocut1_15",
			"Romeocut1_16", "Romeocut1_17", "Romeocut1_18", "Romeocut1_19", "Romeocut1_20",
			
			//Memorias Bosque de noche 2
			"MemTut1", "MemTut2", "MemTut3", "MemTut4", "MemTut5", "MemTut6", "MemTut7", "MemTut8", "MemTut9", "MemTut10",
			"MemTut11", "MemTut12", "MemTut13", "MemTut14", "MemTut15", "MemTut16", "MemTut17", "MemTut18", "MemTut19", "MemTut20",
			"MemTut21", "MemTut22",

			//Memorias Mansion
			"talkmansion1_1", "talkmansion1_2", "talkmansion1_3", "talkmansion2_1",
			"talkmansion3_1", "talkmansion3_2", "talkmansion3_3", "talkmansion4_1", "talkmansion4_2", "talkmansion4_3",
			"talkmansion5_1", "talkmansion6_1", "talkmansion6_2", "talkmansion6_3",  
			"talkmansion7_1", "talkmansion7_2", "talkmansion7_3", "talkmansion8_1", "talkmansion8_2",  
			"talkmansion9_1", "talkmansion9_2", "talkmansion10_1", "talkmansion10_2", "talkmansion14_1",
			"talkmansion11_1", "talkmansion12_1", "talkmansion12_2", "talkmansion13_1", "talkmansion13_2",

			//Menu items
		 "Weapons","Artifacts","Mehirim Memory","Consumables","Others",

		 //notas Oopart37
			"oopwand1a_1","oopwand1a_2","oopwand1a_3","oopwand2a_1","oopwand2a_2","oopwand2b_1","oopwand2b_2","oopwand2c_1","oopwand3a_1","oopwand3b_1",
			"oopwand4a_1","oopwand4b_1","oopwand6a_1","oopwand6b_1","oopwand6c_1","oopwand6c_2","oopwand8a_1","oopwand8a_2","oopwand8a_3", 

		// Weapons
			"Ensis","Gladius","Demon Katana","Bone Katana","Sphata","Jian","Deimos","Hinotori","Vitra","Sivah",
			"Kuol","Dux","Filen","Kurotsuki","Olguiol","Gae Bolg","Spring Envy","Genma Dagger","Durandal","Silver",
			"Hypnos","Cerberus","Igniting Glare","Ondinas Staff","White Serpent","Ifrid","Old One","Dark Omen","Dulhadal","Lawgiver",
			"Kusanagi No Kiba","Aegis","Aldebaran","Pertho Staff","Thanathos","Angelus","Dark Angelus","Uriel Ring","Erebus Ring","Edamiel Brooch",
			"Gabriel Ring","Nature Bell","Barakiel Ring","Eriol Brooch","Nine Lifes","Angelus Shard","Dark Candle","Eight Stept","Noah Ring","Naga Flute",
			"Blue Fire","Gnome Mask","Dream Mirror","Eternal Sands","Mikael Ring","Abbadon Ring","Jedah Brooch","Zemial Brooch","Meseguis Brooch","Chronos",
			"Queen Azazel","Raphael Ring","Gaira Brooch","Ciel Brooch","Ceridwen","Nekomusume",
			//new
			 "Life Fragment","Lost Memory","Soul Fragment","Life Soul","Magic Soul","Ki Soul","War Core",
			 "Tempus Fugit","Impetrus Fugit","Ergo’s Fragment","Life Anima","Magic Anima","Ki Anima",
			 "Tempus Deus","Impetrus Deus",
			// New
			"Paper Scrap","Unknown","New","Read","Diary","Gaia",

			// Diary
			"Messengers",
			"Enemies",
			"Tutorials","Achievements",

			//Character status
			"Chapter","Stats","Skill Tree","Map","Level","Experience","Combat",

			//Status definitions
			"Critical","Critical Damage","Magic","Defense","Magic Defense","Life Points",
			"Ki Points","Ki Regeneration","Magic Points","Magic Regeneration","Up Tree","Down Tree","Left Tree","Right Tree",
			"Equip","Use","Name","Quantity","Select","Back","Neutral","Combo","On Air",

			// preboss nascal e in game dialogues
			"PrebossNascal1","PrebossNascal2","PrebossNascal3","PrebossNascal4","PrebossNascal5",
			"NascalDeath",  "Messengerdeath1_1", "Messengerdeath1_2", "Messengerdeath1_3",

			"wiparea",

			"Velez",

			//Descriptions of Weapons
			"Ensis desc","Gladius desc","Demon Katana desc","Bone Katana desc","Sphata desc","Jian desc","Deimos desc","Hinotori desc","Vitra desc","Sivah desc",
			"Kuol desc","Dux desc","Filen desc","Kurotsuki desc","Olguiol desc","Gae Bolg desc","Spring Envy desc","Genma Dagger desc","Durandal desc","Silver desc",
			"Hypnos desc","Cerberus desc","Igniting Glare desc","Ondinas Staff desc","White Serpent desc","Ifrid desc","Old One desc","Dark Omen desc","Dulhadal desc","Ice Queen desc","Lawgiver desc",
			"Kusanagi No Kiba desc","Aegis desc","Aldebaran desc","Pertho Staff desc","Thanathos desc","Angelus desc","Dark Angelus desc","Uriel Ring desc","Erebus Ring desc","Edamiel Brooch desc",
			"Gabriel Ring desc","Nature Bell desc","Barakiel Ring desc","Eriol Brooch desc","Nine Lifes desc","Angelus Shard desc","Dark Candle desc","Eight Stept desc","Noah Ring desc","Naga Flute desc",
			"Slave Chain desc","Blue Fire desc","Gnome Mask desc","Dream Mirror desc","Eternal Sands desc","Mikael Ring desc","Abbadon Ring desc","Jedah Brooch desc","Zemial Brooch desc","Meseguis Brooch desc",
			"Chronos desc","Queen Azazel desc","Raphael Ring desc","Gaira Brooch desc","Ciel Brooch desc","Ceridwen desc","Nekomusume desc",
			"Life Fragment desc","Prison Key desc","Lost Memory desc", "Soul Fragment desc","Life Soul desc","Magic Soul desc","Ki Soul desc",
		    "Tempus Fugit desc","Impetrus Fugit desc","Archmage Core desc","Ergo’s Fragment desc","Life Anima desc","Magic Anima desc","Ki Anima desc",
			"Tempus Deus desc","Impetrus Deus desc","Paper Scrap desc","Paper Scrap desc shop",

			// message
			"Do you want to use [item]?","...",
			//new text health mon
		  "montanasboss1","montanasboss2","montanasboss3",  

		  		//More memorias
		  	"MemTut23","MemTut24",

		  	//new...
		  	"zeroappear1","zeroappear2",

		  	//interactable tutorial
		  	"InteractMove",

		  	"TUTORIAL13",

		  	"BlockedSeakArcane",
		  	//mansion intro
		  	"hatredladyergo1","hatredladybearer2","hatredladyergo3","hatredladybearer4", "Namelessarcanehall5",
		  	"MansionFormula",

		  	// Para alt Menu 
		  	"Soul Up", "Health Regen", "Ki Regen", "Zeon Regen", "Res. Fisica", "Res. Magica", "Res. Up", "Exp. Up",

		  "TUTORIAL9",
		  //hall item desc
		  "Mehirim Memory desc",
		    //diálogos de nascal
		    // NASCAL
		    "nascalnarr1_1","nascalnarr1_2","nascalnarr1_3","nascalnarr1_4","nascalnarr1_5","nascalnarr1_6",    
		    "nascalnarr2_1","nascalnarr2_2","nascalnarr2_3","nascalnarr2_4","nascalnarr2_5","nascalnarr2_6","nascalnarr2_7","nascalnarr2_8","nascalnarr2_9","nascalnarr2_10","nascalnarr2_11","nascalnarr2_12","nascalnarr2_13",
			"nascalnarr3_1","nascalnarr3_2","nascalnarr3_3","nascalnarr3_4","nascalnarr3_5","nascalnarr3_6","nascalnarr3_7","nascalnarr3_8","nascalnarr3_9","nascalnarr3_10","nascalnarr3_11","nascalnarr3_12","nascalnarr3_13","nascalnarr3_14",
			"nascalnarr4_1","nascalnarr4_2","nascalnarr4_3","nascalnarr4_4","nascalnarr4_5",
			"nascalnarr5_1","nascalnarr5_2","nascalnarr5_3","nascalnarr5_4","nascalnarr5_5","nascalnarr5_6","nascalnarr5_7","nascalnarr5_8",

		//carga de textos nueva de a partir de este código
		"ciudad inicial prueba",
		"Bosque Inicial Noche",
		"Montanas",
		"Exterior Arcane",
		"arcane",
		"arcane torre",
		"hall arcane",
		"hall arcane 2B",
		"hall arcane 3C",
		"hall arcane 5",
		"Hall arcane especial",
		"mansion 1",
		"mansion EX",
		"mansion 2",
		"mansion 3",
		"mansion 4",
		"Catedral3",
		"Folklore",

		//dialogos del tutorial para x box
		"TUTORIAL1xbone","TUTORIAL2xbone","TUTORIAL3xbone","TUTORIAL4xbone","TUTORIAL5xbone","TUTORIAL6xbone","TUTORIAL7xbone",
		"TUTORIAL8xbone","TUTORIAL9xbone","TUTORIAL10xbone","TUTORIAL11xbone","dodgeAlertxbone",
		
		"catedral4talk1e",
		"catedral4talk2e",
		"catedral4talk3b",
		"catedral4talk4b",


		"catedral1eli1",
		"catedral1eli2",
		"catedral1eli3",
		"catedral1eli4",


		"catedral3hydra1",
		"catedral3hydra2",
		"catedral3hydra3",

		"NexusGuardian",
		"SpellonSeal",
		"DestroySealFast",
		//mas diálogos de eli    
		"EliCut2_1",
		"EliCut2_2",
		"EliCut2_3",
		"EliCut2_4",
		"EliCut2_5",
		"EliCut2_6",
		"EliCut2_7",
		"EliCut2_8",
		"EliCut2_9",
		"EliCut2_10",
		"EliCut2_11",
		"EliCut2_12",

		//eli presenta a graven
		"EliCut3_1",
		"EliCut3_2",
		"EliCut3_3",
		"EliCut3_4" , 

		"Namelesstalk1_1",
		"Namelesstalk1_2",
		"Namelesstalk1_3",
		"Namelesstalk1_4",
		"Namelesstalk1_5",
		"Namelesstalk1_6",
		"Namelesstalk1_7",
		"Namelesstalk1_8",
		"Namelesstalk1_9",
		"Namelesstalk1_10",
		"Namelesstalk1_11",
		"Namelesstalk1_12",
		"Namelesstalk1_13",
		"Namelesstalk1_14",
		"Namelesstalk1_15",
		"Namelesstalk1_16",
		"Namelesstalk1_17",
		"Namelesstalk1_18",

		"Namelesstalk2_1",
		"Namelesstalk2_2",
		"Namelesstalk2_3",
		"Namelesstalk2_4",
		"Namelesstalk2_5",
		"Namelesstalk2_6",

		"bwriddle1",
		"bwriddle2",
		"bwriddle3",
		"bwriddle4",
		"bwriddle5",

		"bwriddleScorpio", "bwriddleLeo", "bwriddleLibra", "bwriddleCancer",

		"Scorpio", "Leo", "Libra", "Cancer",

		//Loading Labels
		//Escenas
		"Mainciudad inicial prueba","titleciudad inicial prueba","MainBosque Inicial Noche","titlebosque inicial noche","MainMontanas","titlemontanas","MainExterior Arcane","titleexterior arcane","Mainarcane","titlearcane",
		"titlehall arcane","titlehall arcane 2b","titlehall arcane 3c","titlehall arcane especial","titlearcane torre","titlehall arcane 5","MainMansion","titlemansion 1","titlemansion ex","titlemansion 2","titlemansion 3","titlemansion 4","MainNowhere","titlepreboss2","Mainmensajero 1","titlemensajero 1",
		"MainCatedral","titlecatedral","titlecatedral2","titlecatedral3","titlecatedral4","titlecatedral5","titlecatedralboss","MainGraven","titleprebosscatedral","MainMensajero2","titlegraven 1","titlegraven 2","titlegraven 3","titlealcantarillas","titlealcantarillas2",
		"MainPeak","titlenievepantalla","titleredlady","alphatext","RametekMemory",
		"MainFolklore","titlefolklore",
		//savegamelabels
		"saveciudad inicial prueba","savebosque inicial noche","savemontanas","saveexterior arcane","savearcane",
		"savehall arcane","savehall arcane 2b","savehall arcane 3c","savehall arcane especial","savearcane torre","savehall arcane 5","savemansion 1","savemansion ex","savemansion 2","savemansion 3","savemansion 4",
		"savepreboss2","savemensajero 1","savecatedral","savecatedral2","savecatedral3","savecatedral4","savecatedral5","savecatedralboss","saveprebosscatedral","savegraven 1","savegraven 2","savegraven 3","savealcantarillas","savealcantarillas2",
		"savenievepantalla","savedemo menu","saveenddemo","savefolklore","savefolklore2pradera","savefolklore3templov2","savefolklore4ruinas","savefolkloreboss","saveprebossfolklore",

		"Rametek","Catedral","Catedral2","Catedral4","Catedral5","folkhead1","folkhead2","folkhead3","folkhead4","folkhead5","folkhead1a",
		"titlefolklore2pradera","titlefolklore3templov2","titlefolklore4ruinas","titlefolklore5salafinal","Folklore5SalaFinal",

		 //folklore intro
		"FolkIntro1","FolkIntro2","FolkIntro3","FolkIntro4",
		//sellos folklore dialogos
		"FolkSeal1","FolkSeal2",

		//Nothgard
		"FolkNoth1","FolkNoth2","FolkNoth3","FolkNoth4",

		//solo el darkness 
		"FolkDark1","FolkDark2",

		//Queen 
		"FolkQueen",

		//primer combate del tutorial con zero
		 
		"ZeroFolk1","ZeroFolk2","ZeroFolk3","ZeroFolk4","ZeroFolk5","ZeroFolk6",
		"ZeroMeetAgain",

		//nuevos dialogos con kappel
		"jkappelintro1","jkappelintro2","jkappelintro3","jkappelintro4","jkappelintro5","jkappelintro6","jkappelintro7",
		"jkappelintro8","jkappelintro9","jkappelintro10","jkappelintro11","jkappelintro12","jkappelintro13","jkappelintro14","jkappelintro15","jkappelintro16","jkappelintro17",
		"jkappel",
		//escenas
		"titlefolkloreboss",
		"jkappeldeaht1","jkappeldeaht2",
		//dialogos de sueño
		"dream2_1","dream2_2","dream2_3","dream2_4","dream2_5","dream2_6","dream2_7","dream2_8","dream2_9","dream2_10","dream2_11","dream2_12","dream2_13","dream2_14",
		"dream2_2b",
		"dream2a_1","dream2a_2","dream2a_3","dream2a_4","dream2a_5","dream2a_6","dream2a_7","dream2a_8","dream2a_9","dream2a_10","dream2a_11",
		"dream2a_12","dream2a_13","dream2a_14","dream2a_15","dream2a_16","dream2a_17","dream2a_18",

		"dream3_1","dream3_2","dream3_3","dream3_4","dream3_5","dream3_6","dream3_7","dream3_8","dream3_9","dream3_10","dream3_11",
		"dream3a1","dream3a2","dream3a3","dream3a4","dream3a5", 
		//Main_Temple Table
		//escena preboss
		"KappelMemory", "Kappel Memory desc", "titleprebossfolklore",

		//Catedral
		"Folklore","Folklore2Pradera","Folklore3TemploV2","Folklore4Ruinas","Folklore5SalaFinal","MessengerEssence","MessengerEssence desc",

		//malachi eli diálogos finales
		"Eliwb1_1","Eliwb1_2","Eliwb1_3","Eliwb1_4",

		//fragmentos de corazón
		"Folkheart1","Folkheart2","Folkheart3","Folkheart4","Folkheartheads", "Catedral_2ndfloor", "HeadsDestroyed",

		//espadas
		"Dark Scimitar desc", "Swordbreaker desc", "Ancient Lance desc", "Holy Claymore desc", "Bahamuth Tooth desc", "The Right Eye desc", "The Left Eye desc",
		"Dark Scimitar", "Swordbreaker", "Ancient Lance", "Holy Claymore", "Bahamuth Tooth", "The Right Eye", "The Left Eye",

		"oopwand4c_1", "oopwand8d_1",

		//mensajes de las mascaras
		"maskfound1_1", "maskfound1_2", "maskfound1_3",
		"maskfound2_1", "maskfound2_2", "maskfound2_3",
		"maskfound3_1", "maskfound3_2", "maskfound3_3",
		"maskfound4_1", "maskfound4_2", "maskfound4_3",
		"maskfound5_1", "maskfound5_2", "maskfound5_3", 

		//newLa Mansion
		"Kappel", "CosaOScuraRun",

		//graven
		"Graven 1", "Graven 2", "Graven 3", "Alcantarillas", "Alcantarillas2",
		"hall arcane 4D", "titlehall arcane 4d", "savehall arcane 4d", "MalTalk1", "MalTalk2", "MalTalk3", "MalTalk4", "MalTalk5", "MalTalk2-1", "MalTalk3-1","MalTalk3-2","MalTalk3-3","MalTalk3-4", 
		"MalTalk6", "MalTalk7",
		 "TUTORIAL8", "TUTORIAL9", "TUTORIAL10", "TUTORIAL11",
		 "dodgeAlert",
		 "TUTORIAL12xbone", "TUTORIAL13xbone", "MalTalk2-1", "MalTalk2-2",
		 "graven1talk1", "graven1talk2", "graven1talk3", "Alcantarillas1talk1-1", "Alcantarillas1talk1-2", "Alcantarillas1talk1-3", "Alcantarillas1talk1-4", "Alcantarillas1talk1-5","Alcantarillas1talk1-6","Alcantarillas1talk1-7",
		 "Alcantarillas1talk2-1", "Alcantarillas1talk2-2","Alcantarillas1talk2-3","Alcantarillas1talk3-1","Alcantarillas1talk3-2","Alcantarillas1talk4-1","Alcantarillas1talk4-2","Alcantarillas2talk1-1","Alcantarillas2talk1-2","Alcantarillas2talk1-3",
		 "Alcantarillas2talk1-4","Alcantarillas2talk1-5", "Alcantarillas2talk1-6", "Alcantarillas1talk5-1", "Alcantarillas1talk5-2", "Graven4talk1","Graven4talk2","Alcantarillas2Exam1","Alcantarillas2Exam2","ErgoMemory","Ergo Memory desc",
		 //disparos a memorias oop37
		 "0memfound","1memfound","2memfound","3memfound","1stmemfound","2ndmemfound","3rdmemfound",
		 "thankspuzzlerooms", "Ergo Mundus", "Test Level",
		 "Graven3talk1", "Graven3talk2", "Graven3talk3", "Graven3talk4", "Graven3talk5",
		 "MalekithBoss1", "MalekithBoss2", "MalekithBoss3", "MalekithBoss4", "MalekithBoss5",
		 "MalekithBoss6", "MalekithBoss7", "MalekithBoss8", "MalekithBoss9", "MalekithBoss10",
		 "MalekithBoss11", "MalekithBoss12", "MalekithBoss13", "MalekithBoss14", "MalekithBoss15",
		 "MalekithBoss16", "MalekithBoss17", "Malekith", "All", 
		 "hallarcane6-zero1-1", "hallarcane6-zero1-2", "hallarcane6-zero2-1",

		 "MalekithBossCut1", "MalekithBossCut2", "MalekithBossCut3", "MalekithBossCut4", "MalekithBossCut5",
		 "MalekithBossCut6", "MalekithBossCut7", "MalekithBossCut8", "MalekithBossCut9", "MalekithBossCut10",

		 "MessengerDefeat2-1", "MessengerDefeat2-2", "MessengerDefeat2-3", "MessengerDefeat2-4",
		 "Graven 4 test", "titlegraven 4 test",
		 "groundattack",
		 "Do you want to unlock [skill]?",
		 //skilltree
		  "dodgelv1","dodgelv2","dodgelv3","airdodgelv1","runlv1","alchemistlv1","alchemistlv2","combolv1","protectsealslv1",
		  "allimitelv1","lightholocaustlv1","lightholocaustlv2","beamlv1","beamlv2","beamlv3","energybeamlv1","energybeamlv2",
		  "azraelblesslv1","azraelblesslv2","azraelblesslv3","cutterlv1","cutterlv2","heavenswrathlv1",
		  "heavenswrathlv2","airbeamlv1","airbeamlv2","heallv1","summonlv1",
		  "summonlv2","magmasterylv1","magmasterylv2","bloodmaglv1","zeonregenlv1","zeonregenlv2","assaultlv1","assaultlv2",
		  "crescentmoonlv1","crescentmoonlv2","trueawakeninglv1","divelv1","divelv2","yoyolv1","groundattacklv1","garrazolv1","garrazolv2",
		  "kiregenlv1","kiregenlv2","terminuslv1","physmasterylv1","physmasterylv2",
		  //habilid
		  "Type", "Link", "Damage", "Cost", "Ki","Zeon","Magic","Physic","Critical","Life","Dodge","MagicBreaker","Passive","SkillPoints",
		  "BDodge","BAirDodge","BRun","BAlchemist","BCombo","BProtectSeals","BAlLimite","BLightHolocaust","BMagicBeam","BEnergyBeam",
		  "BAzraelBless","BEnergyCutter","BHeavensWrath","BAirBeam","BHeal","BSummon","BMagMastery","BMagBlood","BZeonRegen",
		  "BAssault","BCrescentMoon","BTrueAwake","BDiveAttack","BYoyo","BPisoton","BGarrazo","BKiRegen","BTerminus","BPhysMastery",
		"LevelUpTutorial1","LevelUpTutorial2","LevelUpTutorial3","LevelUpTutorial4","LevelUpTutorial5","LevelUpTutorial6",
		"LevelUpTutorial7","LevelUpTutorial8","LevelUpTutorial9","LevelUpTutorial10","LevelUpTutorial11","LevelUpTutorial12",
		"TutorialEquipItem", "TutorialEquipWeapon",  "LEVEL",
		// romeo stage
		"romeo stage", "titleromeo stage", "Mainromeo stage", "jumpunlocked",

		//mema final de malekith
		"MalekithMemory",
		"NamelessMemory",
		"Malekith Memory desc",
		"Nameless Memory desc",

		//new script arcane 8
		"TierUnlocker",
		"TierUnlocker desc",
		"Archmage Core",

		"titleprebossgraven", "saveprebossgraven", "saveromeo stage",
		"titlehall arcane intermision", "titlehall arcane 6", "savehall arcane 6",
		//new main
		"hall arcane 6",
		"hall arcane 6-1",
		"hall arcane 6-2",
		"hall arcane 6-3",
		//save graven
		"savegraven 4 test",
		
		"malachi", "Main4Seasons",
		
		"savedungeon0", "titledungeon0", "Dungeon0",
		"savedungeon1", "titledungeon1", "Dungeon1",
		"savedungeon2", "titledungeon2", "Dungeon2",
		"savedungeon3", "titledungeon3", "Dungeon3",
		"saveotono", "titleotono", "Otono",
		"saveprimavera", "titleprimavera", "Primavera",
		"savetemploboss", "titletemploboss", "temploBOSS",
		"saveprebosstemplo", "titleprebosstemplo", "MainTemploBOSS",

		// balloon conversations again
		"nascalbattle1", "nascalbattle2", "nascalbattle3", "nascalbattle4",
		"kappelbattle1", "kappelbattle2", "kappelbattle3", "kappelbattle4", "kappelbattle5", "kappelbattle6", "kappelbattle7",
		"kappelbattle8", "kappelbattle9", "kappelbattle10", "kappelbattle11",
		"malekithbattle1", "malekithbattle2", "malekithbattle3", "malekithbattle4", "malekithbattle5", "malekithbattle6", "malekithbattle7",
		"malekithbattle8", "malekithbattle9", "namelessbattle1", "namelessbattle2", "romeobattle1", "romeobattle2", "romeobattle3", "romeobattle4",
		"romeobattle5", "romeobattle6", "romeobattle7",
		"birdmaskextra1", "birdmaskextra2", "birdmaskdamage1", "birdmaskdamage2",
		"demonbirdmaskdamage1", "demonbirdmaskdamage2", "demonbirdmaskdamage3", "demonbirdmaskdeal",
		"demonbirdmaskpostdamage", "helmetmaskwiferelease1", "helmetmaskwiferelease2", "helmetmaskredjewelfound", "helmetmaskpostredjewelfound",
		"helmetmaskdamage1", "helmetmaskdamage2", "helmetmaskdamage3", "helmetmaskdamage4",
		"catmaskhusbandrelase1", "catmaskhusbandrelase2", "catmaskdamage1", "catmaskdamage2", "catmaskdamage3",
		"tribalmask1sttime", "tribalmaskrandom", "tribalmaskrandom2",
		"tribalmaskshrine1sttalk1", "tribalmaskshrine1sttalk2",
		"tribalmaskpuzzlepre", "tribalmaskpuzzlepre", "tribalmaskpuzzlepost",
		"tribalmaskautumn",
		"tribalmaskdamage1", "tribalmaskdamage2", "tribalmaskdamage3",
		"strangemaskquest1-1", "strangemaskquest1-2", "strangemaskquest1-3", "strangemaskquest2-1", "strangemaskquest2-2",
		"strangemaskquest2-3", "strangemaskquest3-1", "strangemaskquest3-2", "strangemaskquest3-3", "strangemaskquest4-1",
		"strangemaskquest4-2", "strangemaskquest4-3", "strangemaskquest5-1", "strangemaskquest5-2", "strangemaskquest5-3",
		"strangemaskquest5-4", "strangemaskquest5-5", "strangemaskquest5-6", "strangemaskquest5-7", "strangemaskdamage",
		"ghostmask2souls1", "ghostmask2souls2", "ghostmaskseennameless1", "ghostmaskseennameless2", "ghostmaskrandom1", "ghostmaskrandom2",
		"ghostmaskrandom3", "ghostmaskrandom4", "ghostmaskrandom5", "ghostmaskrandom6", "ghostmaskdamage",
		"monstermaskfirst1", "monstermaskfirst2", "monstermaskfirst3", "monstermaskfirst4", "monstermaskfirst5", "monstermaskfirst6",
		"monstermaskfirst7", "monstermaskquest1-1", "monstermaskquest1-2", "monstermaskquest2-1", "monstermaskquest2-2",
		"monstermaskquest3-1", "monstermaskquest4-1", "monstermaskquest4-2", "monstermaskfight1", "monstermaskfight2",
		"monstermaskfight3", "monstermaskfight4", "monstermaskfight5", "monstermaskdamage", "monstermaskdamage2", "monstermaskdamage3",
		"zeromaskhell1", "zeromaskhell2", "zeromaskhell3", "zeromaskhelltell",
		"zeromaskhellnot", "zeromaskhellnot1", "zeromaskhelltell1", "zeromaskhelltell2", "zeromaskhelltell3", "zeromaskhelltell4",
		"zeromaskhelltell5", "zeromaskhelltell6", "zeromaskdamage1", "zeromaskdamage2", "zeromaskdamage3", "zeromaskdamage4",
		"Extarcanebridges1", "Extarcanebridges2",
		"nowhereinter1", "nowhereinter2", "nowhereinter3", "¿?", "nowhereinter-voice1", "nowhereinter-voice2", "nowhereinter-voice3",
		"nowhereinter-voice4", "nowhereinter-voice5", "nowhereinter-voice6", "nowhereinter-voice7", "nowhereinter-voice8",
		"nowhereinterstrange", "nowhereinterout1", "nowhereinterout2", "nowhereinterout3",
		"malekithsearch1", "malekithsearch2", "malekithsearch3", "malekithsearch4", "malekithsearch5",
		"malachiintro1", "malachiintro2", "malachiintro3", "malachiintro4", "malachiintro5", "malachiintro6", "malachiintro7",
		"malachiend1", "malachiend2", "malachiend3", "malachiend4", "malachiend5", "malachiend6", "malachiend7", "malachiend8", "malachiend9", "malachiend10",

		"Hellcoment1-1","Hellcoment1-2","Hellcoment2-1","Hellcoment2-2","Hellcoment2-3","Hellcoment2-4","Hellcoment3-1",
		"Hellcoment3-2","Hellcoment3-3","Hellcoment3-4","Hellcoment4-1","Hellcoment4-2","Helldoor1","Helldoor2",
		"baalglimpse1","baalglimpse2", "baalglimpse3",
		"baalintro1", "baalintro2", "baalintro3", "baalintro4", "baalintro5", "baalintro6", "baalintro7", "baalintro8",
		"baalintro9", "baalintro10", "baalintro11", "baalintro12", "baalintro13", "baalintro14", "baalintro15", "baalintro16",
		"baal2form1", "baal2form2", "baal2form3", "baal2form4", "baal2form5", "baal2form6", "baal2form7", "baal2form8", "baal2form9",
		"baal2form10", "baal2form11", "baal2form12", "baal2form13", "baal2form14", "baal2form15", "baal2form16", "baal2form17",
		"baal2form18", "baal2form19",
		"dream3-1","dream3-2","dream3-3","dream3-4","dream3-5","dream3-6",
		"dream4-1","dream4-2","dream4-3","dream4-4","dream4-5","dream4-6","dream4-7",
		"dream5-1","dream5-2","dream5-3","dream5-4","dream5-5","dream5-6","dream5-7","dream5-8",
		"awakening3-1.","awakening3-2","awakening3-3","awakening3-4",
		"awakening4-1","awakening4-2","awakening4-3","awakening4-4","awakening4-5","awakening4-6","awakening4-7","awakening4-8","awakening4-9","awakening4-10",
		"awakening4-11","awakening4-12","awakening4-13",
		"awakening5-1","awakening5-2","awakening5-3","awakening5-4","awakening5-5","awakening5-6","awakening5-7","awakening5-8","awakening5-9","awakening5-10","awakening5-11",

		// Dialogos de Ergo
		"InteractRest",
		"question1","question2","question3","question4","question5","question6","question7","question8","question9","question10","question11",
		"ergocharla1-1","ergocharla1-2","ergocharla1-3","ergocharla1-4","ergocharla1-5","ergocharla1-6",
		"ergocharla2-1","ergocharla2-2","ergocharla2-3","ergocharla2-4","ergocharla2-5",
		"ergocharla3-1","ergocharla3-2","ergocharla3-3","ergocharla3-4","ergocharla3-5","ergocharla3-6","ergocharla3-7","ergocharla3-8","ergocharla3-9",
		"ergocharla4-1","ergocharla4-2","ergocharla4-3","ergocharla4-4","ergocharla4-5","ergocharla4-6","ergocharla4-7","ergocharla4-8",
		"ergocharla5-1","ergocharla5-2","ergocharla5-3","ergocharla5-4","ergocharla5-5","ergocharla5-6","ergocharla5-7","ergocharla5-8",
		"ergocharla5-9","ergocharla5-10","ergocharla5-11","ergocharla5-12",
		"ergocharla6-1","ergocharla6-2","ergocharla6-2b","ergocharla6-3","ergocharla6-4",
		"ergocharla7-1","ergocharla7-2","ergocharla7-3","ergocharla7-4",
		"ergocharla8-1","ergocharla8-2","ergocharla8-2b","ergocharla8-3","ergocharla8-4","ergocharla8-5","ergocharla8-6","ergocharla8-7","ergocharla8-8","ergocharla8-9",
		"ergocharla9-1","ergocharla9-2","ergocharla9-3","ergocharla9-4","ergocharla9-5",
		"ergocharla10-1","ergocharla10-2","ergocharla10-3","ergocharla10-4","ergocharla10-5","ergocharla10-6","ergocharla10-7","ergocharla10-8","ergocharla10-9","ergocharla10-10",
		"ergocharla11-1","ergocharla11-2","ergocharla11-2b","ergocharla11-3","ergocharla11-4","ergocharla11-4b","ergocharla11-5","ergocharla11-5b","ergocharla11-6",
		// Nameless
		"namelessenterdoor1","namelessenterdoor2",
		"namelessfinalintro1","namelessfinalintro2","namelessfinalintro3","namelessfinalintro4","namelessfinalintro5",
		"namelessthetrue1","namelessthetrue2","namelessthetrue3","namelessthetrue4","namelessthetrue5","namelessthetrue6","namelessthetrue7",
		"namelessthetrue8","namelessthetrue9","namelessthetrue10","namelessthetrue11","namelessthetrue12","namelessthetrue13","namelessthetrue14",
		"namelessthetrue15","namelessthetrue16","namelessthetrue17","namelessthetrue18","namelessthetrue19","namelessthetrue20","namelessthetrue21",
		"namelessthetrue22","namelessthetrue23","namelessthetrue24","namelessthetrue25","namelessthetrue26","namelessthetrue27","namelessthetrue28",
		"namelessthetrue29","namelessthetrue30","namelessthetrue31","namelessthetrue32","namelessthetrue33",
		"namelessthetruepost1","namelessthetruepost2","namelessthetruepost3","namelessthetruerepost",
		// Romeo
		//first mes dead.
		"romeofirstmesdead1","romeofirstmesdead2","romeofirstmesdead3","romeofirstmesdead4","romeofirstmesdead5","romeofirstmesdead6","romeofirstmesdead7",
		"romeofirstmesdead8","romeofirstmesdead9","romeofirstmesdead10","romeofirstmesdead11","romeofirstmesdead12","romeofirstmesdead13",
		//romeo eli
		"romeoelienaifound1","romeoelienaifound2","romeoelienaifound3",
		//romeo nameless
		"romeonamelessfound1","romeonamelessfound2","romeonamelessfound3","romeonamelessfound4","romeonamelessfound5",
		"romeosecondmesdead1","romeosecondmesdead2","romeosecondmesdead3","romeosecondmesdead4","romeosecondmesdead5",
		//third mes
		"romeothirdmesdead1","romeothirdmesdead2","romeothirdmesdead3","romeothirdmesdead4","romeothirdmesdead5","romeothirdmesdead6","romeothirdmesdead7","romeothirdmesdead8","romeothirdmesdead9",
		"romeonotalk",
		//tirar de nada
		"romeofightergo1","romeofightergo2","romeofightergo3","romeofightergo4","romeofightergo5","romeofightergo6","romeofightergo7","romeofightergo8","romeofightergo9","romeofightergo10","romeofightergo11", "romeofightergore",
		//preguntar lo otro
		"romeoaskthetrue1","romeoaskthetrue2","romeoaskthetrue3","romeoaskthetrue4","romeoaskthetrue5","romeoaskthetrue6","romeoaskthetrue7","romeoaskthetrue8","romeoaskthetrue9","romeoaskthetrue10",
		"romeoaskthetrue11","romeoaskthetrue12","romeoaskthetrue13","romeoaskthetrue14","romeoaskthetrue15","romeoaskthetrue16","romeoaskthetrue17","romeoaskthetrue18","romeoaskthetrue19","romeoaskthetrue20",
		"romeoaskthetrue21","romeoaskthetrue22","romeoaskthetrue23","romeoaskthetrue24","romeoaskthetrue25","romeoaskthetrue26","romeoaskthetrue27","romeoaskthetrue28","romeoaskthetrue29","romeoaskthetrue30","romeoaskthetrue31","romeoaskthetrue32",
		//insult.
		"romeofight1","romeofight2","romeofight3","romeofight4","romeofight5","romeofight6","romeofight7",
		"romeointerrupts1","romeointerrupts2","romeointerrupts3","romeointerrupts4","romeointerrupts5","romeointerrupts6",
		//defeated
		"romeodefeated1","romeodefeated2","romeodefeated3","romeodefeated4","romeodefeated5","romeodefeated6",
		"romeodefeatedre",
		//checklady
		"checklady",
		//postcombat
		"romeopostcombat1","romeopostcombat2",
		// Eli
		"elienainascal1","elienainascal2","elienainascal3","elienainascal4","elienainascalaftercathedral",
		"elienaifolklore1","elienaifolklore2","elienaifolklore3",
		"elienaifolkloreaftercathedral",
		"elienaigraven1","elienaigraven2","elienaigraven3",
		"elienaiaftergraven1",
		"elienaitemplo0","elienaitemplo-1","elienaitemplo1","elienaitemplo1",
		"elienaiarcanefull1","elienaiarcanefull2","elienaiarcanefull3","elienaiarcanefull4",
		"elienaiarcane2ndfloor1","elienaiarcane2ndfloor2","elienaiarcane2ndfloor3","elienaiarcane2ndfloor4",
		"elienaiarcane2ndfloorre",
		"elienai2ndmesdefeat1","elienai2ndmesdefeat1b","elienai2ndmesdefeat2","elienai2ndmesdefeat3","elienai2ndmesdefeat4",
		"elienai2ndmesdefeat4b","elienai2ndmesdefeat5","elienai2ndmesdefeat6","elienai2ndmesdefeat7","elienai2ndmesdefeat8",
		"elienai2ndmesdefeat9","elienai2ndmesdefeat10","elienai2ndmesdefeat11","elienai2ndmesdefeat12",
		"elienainamelessfight1","elienainamelessfight2","elienainamelessfight3","elienainamelessfight4",
		"elienaiergoroom1","elienaiergoroom2","elienaiergoroom3","elienaiergoroom4","elienainamelesstrue1","elienainamelesstrue2",
		"elienainamelesstrue3","elienainamelesstrue4","elienainamelesstrue5","elienainamelesstrue6",
		"elienainamelesstruere",
		"elienaigofightergoaftertrue1","elienaigofightergoaftertrue2","elienaigofightergoaftertrue3","elienaiafterromeofight1","elienaiafterromeofight2","elienaiafterromeofight3",
		"elienaiafterromeofight4",
		"elienaiaopenbaal",
		"elienaiaopenbaalnotenough1","elienaiaopenbaalnotenough2",
		"elienaiafterromeofightnotenough1","elienaiafterromeofightnotenough2",
		"elienaiafterromeofighenough1","elienaiafterromeofighenough2",
		//malachi final combat
		"elienaitofightbaal1","elienaitofightbaal2","elienaitofightbaal2b","elienaitofightbaal3","elienaitofightbaal4","elienaitofightbaal5","elienaitofightbaal6",
		"elienaitofightbaal7","elienaitofightbaal8","elienaitofightbaal9","elienaitofightbaal10",
		//velez Meta
		"veleztrue1","veleztrue2","velezdamage1", "velezdamage2","velezdamage3","ending1goroom1","ending1goroom2","ending1goroom3",
		"ending1-backroom1","ending1-backroom2","ending1-backroom3","ending1-backroom4",
		"ending1-backroom5","ending1-backroom6","ending1-backroom6b","ending1-backroom7","ending1-backroom8","ending1-backroom9",
		"ending1-backroom10","ending1-backroom11","ending1-backroom12",
		"ending1-1","ending1-2","ending1-3","ending1-3b","ending1-4","ending1-5","ending1-6","ending1-7","ending1-8","ending1-9",
		"ending1-10","ending1-11","ending1-12","ending1-13",
		"ending2goroom1","ending2goroom2","ending2goroom3","ending2goroom4",
		"ending2prefigt1","ending2prefigt2","ending2prefigt3","ending2prefigt4",
		"ending2prefigt5","ending2prefigt6",
		"ending2prefigt7","ending2prefigt8",
		"ending2-1","ending2-2","ending2-3","ending2-4","ending2-5","ending2-6","ending2-7",
		"ending2-8","ending2-9","ending2-9b","ending2-10","ending2-11","ending2-12","ending2-13","ending2-14",
		//  new
		"ending3-1","ending3-2","ending3-3","ending3-4","ending3-4b","ending3-5","ending3-6","ending3-7","ending3-8","ending3-9","ending3-10","ending3-11","ending3-12","ending3-13","ending3-14",
		"ending3-15","ending3-16","ending3-17","ending3-18",
		//new
		"credits1-1","credits1-2","credits1-3","credits1-4","credits1-5",
		"credits2-1","credits2-2","credits2-3","credits2-4","credits2-5","credits2-6","credits2-7",

		"TutCrescentMoon",
		"TutMagicBeam",
		"TutEnergyCutter",
		"TutAssault",

	"titlegraven malekith", "MainMalekith", "SaveGame", "Rest", "FightRomeo", "ObeyRomeo", "cityfight1", "cityfight2", "Winter Rune", "Spring Rune", "Autumn Rune", "Summer Rune", "Winter Rune desc", "Spring Rune desc", "Autumn Rune desc", "Summer Rune desc", 
	"NievePantalla",

	"MemoriasMalekith1Tittle", "MemoriasMalekith1", "MemoriasMalekith2Tittle", "MemoriasMalekith2","MemoriasMalekith3Tittle", "MemoriasMalekith3",
	"MemoriasMalekith4Tittle", "MemoriasMalekith4","MemoriasMalekith5Tittle", "MemoriasMalekith5",
	"MemoriasRametek1Tittle", "MemoriasRametek1", "MemoriasRametek2Tittle", "MemoriasRametek2","MemoriasRametek3Tittle", "MemoriasRametek3","MemoriasRametek4Tittle", "MemoriasRametek4","MemoriasRametek5Tittle", "MemoriasRametek5",
	"MemoriasKappel1Tittle", "MemoriasKappel1", "MemoriasKappel2Tittle", "MemoriasKappel2","MemoriasKappel3Tittle", "MemoriasKappel3","MemoriasKappel4Tittle", "MemoriasKappel4","MemoriasKappel5Tittle", "MemoriasKappel5",

	"MemoriasNameless1Tittle", "MemoriasNameless1", "MemoriasNameless2Tittle", "MemoriasNameless2","MemoriasNameless3Tittle", "MemoriasNameless3","MemoriasNameless4Tittle", "MemoriasNameless4","MemoriasNameless5Tittle", "MemoriasNameless5",

	//Hall ex
	"EDodge","ERun","ERegenOut","ECombo","EProtectSeals","EAlLimite","EPhysMastery","EMagMastery","EMagBlood","EKiRegen","EZeonRegen","ETerminus",
	"EDiveAttack","ELauncher","EMagicBeam","ERelauncher","EAssault","EAirDodge","EAirBeam","EDarkDome","EVoid","EEnergyBeam","EAreaClaw",
	"EMegaClaw","EUltimate","EAttackSpeed","ESuperBeam","ERisePower","ENewAir",
	"edodgelv1","edodgelv2","edodgelv3","erunlv1","eregenoutlv1","ecombolv1","eprotectsealslv1","eallimitelv1","ephysmasterylv1","ephysmasterylv2",
	"emagmasterylv1","emagmasterylv2","ebloodmaglv1","ekiregenlv1","ekiregenlv2","ezeonregenlv1","ezeonregenlv2","eterminuslv1","edivelv1","edivelv2",
	"elauncherlv1","elauncherlv2","ebeamlv1","ebeamlv2","erelauncherlv1","erelauncherlv2","eassaultlv1","eairdodgelv1","eairbeamlv1","eairbeamlv2",
	"edarkdomelv1","edarkdomelv2","evoidlv1","eenergybeamlv1","eenergybeamlv2","eareaclawlv1","emegaclawlv1","emegaclawlv2",
	"eultimatelv1","eultimatelv2","eattackspeedlv1","eattackspeedlv2","ebeamattack2lv1","ebeamattack2lv2","epowerup2beginlv1","epowerup2beginlv2",
	"epowerup2beginlv3","enewairlv1","enewairlv2",
	"hall arcane nameless", "titlehall arcane nameless", "savehall arcane nameless", "UseSummerRune", "UseSpringRune", "UseWinterRune", 
	"UseAutumnRune", "ExamineSummer", "ExamineSpring", "ExamineWinter", "ExamineAutumn", "CarvedSpring",
	"CarvedSummer", "springpuzzle", "nomoretalk", "statuecathedral", "velezsoul", "velezsouldesc", 

		"PREBOSS2","PREBOSSCatedral","PREBOSSFolklore","PREBOSSGraven","PREBOSSTemplo","mensajero 1","FolkloreBoss","CatedralBoss","GRAVEN MALEKITH","TemploBOSS",
	"hall arcane Intermission", "hall arcane 5", "hall arcane 8",
	"Mainhall arcane 8", "savehall arcane 8", "titlehall arcane 8",

	"Arcane 1st Floor", "Arcane 2nd Floor", "Arcane 3rd Floor",
	"TutCrescentMoonxbone",
	"TutMagicBeamxbone",
	"TutEnergyCutterxbone",
	"TutAssaultxbone",

	"Baal" , "Maininfierno", "titleinfierno", "saveinfierno", "MainERGO BOSS", "titleergo boss", "MainPREBOSS TEST", "titlepreboss test", "titleprebossergo", "Mainbaal stage", "titlebaal stage", "Mainbaal boss",
	"titlebaal boss", "titlebaal boss early", "titlehall arcane ex1",
	"INFERNO", "titleinfierno 1 malkut", "titleinfierno 2 iesod", "titleinfierno 3 hod", "titleinfierno 4 netza", "titleinfierno 5 tiphared", "titleinfierno 6 jesed", 
	"titleinfierno 7 geburah", "titleinfierno 8 binah", "titleinfierno 9 jojnah", "titleinfierno 9-5", "titleinfierno 10 torre", 
	"saveinfierno 1 malkut", "saveinfierno 2 iesod", "saveinfierno 3 hod", "saveinfierno 4 netza", "saveinfierno 5 tiphared", "saveinfierno 6 jesed", 
	"saveinfierno 7 geburah", "saveinfierno 8 binah", "saveinfierno 9 jojnah", "saveinfierno 9-5", "saveinfierno 10 torre",
	"RuleTime", "RuleHealth", "RuleNoMagic", "RuleNoKi", "RuleNoBearer",
	"RuleNoErgo", "RuleEndurance",
	"Ergocombat1", "Ergocombat2", "Ergocombat3", "Ergocombat4", "Ergocombat5", "Ergocombat6",
	"trueergocombat1", "trueergocombat2", "trueergocombat3", "trueergocombat4", "trueergocombat5", "trueergocombat6", "trueergocombat7", "trueergocombat8",
	"Unknown",
	// MENU
		"Load Game", "Exit Game", "Continue", "New Game", "Options", "Extra", "Select", "Back", "SelectBack", "SelectBack_Xbox", 
		"Easy", "Normal", "Slot", "Empty", "Bearer Skin", "Ergo Skin",

		"Go to Main Menu", "Continue from previous Control Point", "Show Damage on Enemy", "Show Damage on Player", 
		"Auto Rotate Camera", "Show Minimap", "Show Enemy Lifebar", "Smooth Camera Movement", "Select Difficulty",

		"Gameplay", "Graphics", "Language", "Mouse Sensibility", "Music Volume", "Invert Y", "Key Bindings", "Reset Keys",
		"Sound Volume", "Voice Volume",  "Keyboard", "Gamepad", "Resolution", "Quality", "Antialiasing", "Framerate", "VSync",		
		"Left", "Right", "Up", "Down", "Attack", "Transformation", "Jump", "Dodge", "Skill1", "Skill2", "Skill3", "Skill4", 
		"Restore Camera", "Target Enemy", "Inventory", "Item1", "Item2", "Item3", "Map", "Skills", "Weapons", "Artifacts", "Neutral", "Combo", "On Air",

		"AllStats", "Focus Points", "Bonus", "Name", "Quantity", "Current",
		"ZoomDisplace", "LeyendaMapa", "Buy", "Sell", "Leave", "Items", "All", "Special",
		"Change Character",	"Yes", "No", "Confirm",
		//STORY MENU
		"Moderate", "Hard", "Absurd", "Impossible", "Inhuman", "Zen",
		//story labels
		"StoryGreatWarTitle", "StoryGreatWar1", "StoryGreatWar2", "StoryGreatWar3", "StoryGreatWar4",
		"StoryErgoWarTitle", "StoryErgoWar1", "StoryErgoWar2", "StoryErgoWar3",
		"StoryHolyEmpireTitle", "StoryHolyEmpire", "StoryNathanielTitle", "StoryNathaniel", "StoryRomeoExxetTitle", "StoryRomeoExxet",
		"StoryTheNamelessTitle", "StoryTheNameless", "StoryElienaiGrimoireTitle", "StoryElienaiGrimoire", "StoryHaraelTitle", "StoryHarael",
		"StoryVelezTitle", "StoryVelez", "StoryRedLadyTitle", "StoryRedLady", "StoryTheBearerTitle", "StoryTheBearer", "StoryErgoMundusTitle", "StoryErgoMundus",
		"TipVelez", "TipDodge", "TipVisitRomeo", "TipPrisoners", "TipBeam", "TipDPad",
		"TipBreaker", "TipBalance", "TipWeakSpot", "TipTooDifficult", "TipChangeforDamage", "TipRun", "TipLockChange",
		"TipEquipBest", "TipAssault", "TipSaveGame", "TipElienai", "TipNathaniel", "TipWarShadow", "TipRomeoExxet", "TipProphecy",

		"SkillReset", "SkillReset desc", "NewEntry", "NewReport", "FocusTitle", "FocusTutorial", "Talk", "Malachi",
		
		//Epilogue
		"ending4-1","ending4-2","ending4-3","ending4-4","ending4-5","ending4-6","ending4-7","ending4-8","ending4-9","ending4-10",
		"ending4-11","ending4-12","ending4-13","ending4-14","ending4-15","ending4-16","ending4-17","ending4-18","ending4-19","ending4-20",
		"ending4-21","ending4-22",
		"ending5-1","ending5-2","ending5-3","ending5-4","ending5-5","ending5-6","ending5-7","ending5-8","ending5-9","ending5-10",
		"ending5-11","ending5-12","ending5-13","ending5-14","ending5-15","ending5-16","ending5-17","ending5-18","ending5-19",

		//labels
		"UnlockedPlus","PlusDesc", 
		"BadEnding","GoodEnding","TrueEnding", "SecretEnding1", "SecretEnding2",
		"BadEndingSub","GoodEndingSub","TrueEndingSub", "SecretEnding1Sub", "SecretEnding2Sub",
		"MessengersDestroyed","MemoriesCollected","WanderersFreed",
		"hall arcane EX1", "hall arcane EX2","hall arcane EX3","hall arcane EX4",
		"titlehall arcane ex1","titlehall arcane ex2","titlehall arcane ex3","titlehall arcane ex4",
		"savehall arcane ex1","savehall arcane ex2","savehall arcane ex3","savehall arcane ex4",
		"Loading","Default","White Lady","Inquisitor",
		"X-Mas", "True Form", "Martial Artist", "Bunny",
		"Skill 1", "Skill 2", "Skill 3", "Skill 4", "Item 1", "Item 2", "Item 3",
		//labels
		"Red Jewell", "Red Jewell desc", "SearchOrb", "SearchOrb desc",
		"searchorb0", "searchorb1", "searchorb2", "searchorb3",
		//history stuff
		"titletrueergoboss",
		"DifficultyWarning",

		//end names
		"WORST ENDING", "BAD ENDING", "TRUE ENDING", "EARLY ENDING", "JOKE ENDING",
		//Jokes
		"joke_compliment", "joke_anobleidea", "joke_audiobook", "joke_audiobook2", "joke_bangingass2", "joke_bangingass2-2", "joke_badnews",
		"joke_carefulsit1", "joke_gotattention", "joke_imabook", "joke_goodreading", "joke_judgebookcover", "joke_keepstanding",
		"joke_keepstanding2", "joke_lybrarycard", "joke_notacompass1", "joke_notacompass2", "joke_readingpages", "joke_romeoromeo", 
		"joke_sing1", "joke_sing2", "joke_sing3", "joke_softcover", "joke_strategyguide", "joke_tipsyworld", "joke_viewfromhere", 
		"joke_wetrapbook", "joke_wewon", "joke_whatwherewedoing", "joke_gofaster", "joke_backbookmark", "joke_backdustjacket", 
		"joke_byallmeanskeepstanding", "joke_callmebabyagainburn1", "joke_talktoomuch1", "joke_zippermouth", "joke_shutupplease",
		"joke_shutupplease2", "joke_shutupplease3",
		"joke_nameego", "joke_ikillyou", "joke_what1", "joke_what2", "joke_what3", "joke_what4", "joke_what5",
		"feelnear", "MapBotButtons", "Select+Back", "SkillTreeButtons", "PressX", "ItemButtons", "ShopButtons", "Romeopissed",
		"titlehall arcane intermision 2", "hall arcane Intermision 2",
		
		//Concepto
		"Skip", "CustomSkills", "ButtonsPuzzle",
		"SelectSlot",
		"Rametek Memory desc",
		"P.Armor", "M.Armor", "Crit. Dam.", "pad_lstick Scroll pad_bbutton Exit",

		"introvideo1","introvideo2","introvideo3","introvideo4","introvideo5","introvideo6","introvideo7","introvideo8","introvideo9",
		"introvideo10","introvideo11",

		"saveprebossergo",

			//enemigos
			"Marionette", "Memory Guardian", "Knightmare", "Fire Marionette", "Dark Memory", "Golden Knight", 
			"Knightmare Archer", "Dark Memory Archer", "Living Puppet", "Cinder Puppet", "Electric Puppet", "Memory Golem",
			"Memory Knight", "Living Nightmare", "Dullahan", "Light Elemental", "Dark Elemental", "Ice Elemental", "Prototype",
			"Silver Knight", "Black Djinn", "Djinn", "Seraphim", "Ophanim", "Magitech Golem", "Magitech Drone", "Noth", "Striborg",
			"Nexus Guardian", "Procasian",  "Hydra", "Hydra Queen", "Defense Seal", "Core of Nightmares", "Demon Totem", "Deity Totem",
			"Shadow", "Ergo True Form",
			"Jonathan Kappel", "Druaga", "Malekith, Prince of Crows", "Nascal, The Puppetmaster", "The Nameless", "The Red Lady", "Romeo Exxet" ,
			"Press" , "AutoSave" , "Druaga Anima", "savepreboss test", "savebaal stage", "savebaal boss", "The Gate of Memories",

			"Nexus of Consciousness", "First Chain", "Second Chain", "Third Chain", "Fourth Chain", "Fifth Chain", "Sixth Chain", 
			"Seventh Chain", "Heart of the Mountain", "Seal", "savehall arcane intermision", "savehall arcane intermision2", "savearcane",

			// Compendium
			"Extraordinary", 
			"Choose",
			"Next",
			"savefolklore5salafinal",
			"Locked",
			"Sp", "Dmg", "PArm", "Mag", "MArm", "Crit", "C.Dm",
			"ergocharla7-1b", "ergocharla7-2b",
			"Blur",
			"Lv",
			"Exp"
	};
}
