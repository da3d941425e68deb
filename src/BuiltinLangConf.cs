/*
 * Holds built-in display strings for a fixed set of languages and returns the one that fits the
 * active language, with no outside resource files needed. Each language table maps the same text
 * keys to translated strings, and the static constructor gathers the tables into one map keyed by
 * a short language code. GetLangByKey asks GetLangCode for that code, picks the matching table and
 * returns the text for the key. GetLangCode tries, in order, the current LangConfig, a stored
 * preference, the device's system language and an iPhone-only locale check, and otherwise falls
 * back to "en". Whenever a table or key can't be found, the key itself comes back in place of
 * translated text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static class, so the tables exist once per process and every caller reads the same dictionaries.
/// </summary>
public static class BuiltinLangConf
{
	/// <summary>
	/// Each language table holds the same 22 keys: ten loading-screen flavor lines, two loading
	/// labels, a retry button, an OK label and eight data-upload dialog strings. A key added to
	/// only some tables resolves to the key itself in the others. A duplicate key inside one
	/// initializer throws at type initialization, which makes every member of this class unusable.
	/// </summary>
	public static readonly Dictionary<string, string> langConf_ar = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "ضبط منظم الحرارة" },
		{ "LoadingScreen_FlavorText02", "إزالة الأتربة عن الكتب" },
		{ "LoadingScreen_FlavorText03", "تفريغ صناديق" },
		{ "LoadingScreen_FlavorText04", "عرض الصور" },
		{ "LoadingScreen_FlavorText05", "فضة لامعة" },
		{ "LoadingScreen_FlavorText06", "كنس الأرض" },
		{ "LoadingScreen_FlavorText07", "وسائد منتفخة" },
		{ "LoadingScreen_FlavorText08", "سقي النباتات" },
		{ "LoadingScreen_FlavorText09", "ترتيب السرير" },
		{ "LoadingScreen_FlavorText10", "ترتيب الأثاث" },
		{ "Loading_Text", "جارِ التحميل...({0}/{1}) {2}%" },
		{ "Loading_Text1", "جارِ التحميل…" },
		{ "NetworkDisconnectivityBox.button", "جرِّب ثانية" },
		{ "common.ok", "موافق" },
		{ "deeplinkDataUpload_title", "رفع بيانات اللعبة" },
		{ "deeplinkDataUpload_content", "شكرًا لكم على لعب قصر ماتشينجتون!\nسيساعدنا رفع بيانات اللعبة الخاصة بك إلى فريقنا التقني عند قيام ببناءات مستقبلية. يُرجى رفع بينات اللعبة الخاصة بك للمشاركة." },
		{ "deeplinkDataUpload_button", "رفع" },
		{ "deeplinkDataUpload_stop_button", "كلا، شكرًا" },
		{ "deeplinkDataUpload_success_title", "نجح الأمر!" },
		{ "deeplinkDataUpload_success_content", "تم رفع بيانات اللعبة! شكرًا لكم على المشاركة." },
		{ "deeplinkDataUpload_fail_content", "لا يوجد إنترنت أو الاتصال سيء... يُرجى التحقق من إعداداتك وحاول مرة أخرى." },
		{ "deeplinkDataUpload_fail_button", "إنهاء" }
	};

	/// <summary>
	/// Stored under the code "cn", separate from the "zh" table. On iPhone, GetLangCode returns
	/// "cn" for a locale starting with "zh-Hans" and "zh" for any other locale starting with "zh".
	/// </summary>
	public static readonly Dictionary<string, string> langConf_cn = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "调整屋内温度" },
		{ "LoadingScreen_FlavorText02", "擦拭书架灰尘" },
		{ "LoadingScreen_FlavorText03", "打开窗户" },
		{ "LoadingScreen_FlavorText04", "整理墙上相框" },
		{ "LoadingScreen_FlavorText05", "正在擦拭碗碟" },
		{ "LoadingScreen_FlavorText06", "正在打扫房间" },
		{ "LoadingScreen_FlavorText07", "拍拍枕头" },
		{ "LoadingScreen_FlavorText08", "帮植物浇水" },
		{ "LoadingScreen_FlavorText09", "正在整理床铺" },
		{ "LoadingScreen_FlavorText10", "正在布置家具" },
		{ "Loading_Text", "加载中…({0}/{1}) {2}%" },
		{ "Loading_Text1", "加载中…" },
		{ "NetworkDisconnectivityBox.button", "重试" },
		{ "common.ok", "确定" },
		{ "deeplinkDataUpload_title", "上传游戏数据" },
		{ "deeplinkDataUpload_content", "您的游戏数据可以帮助我们的技术团队更好地解决游戏内出现的问题。请上传您的游戏数据来帮助我们查询您遇到的游戏问题。" },
		{ "deeplinkDataUpload_button", "上传" },
		{ "deeplinkDataUpload_stop_button", "暂不上传" },
		{ "deeplinkDataUpload_success_title", "成功！" },
		{ "deeplinkDataUpload_success_content", "游戏数据成功上传！我们会在找到处理方法后联系您。" },
		{ "deeplinkDataUpload_fail_content", "当前无网络，或者网络状况较差。请检查您的设置后重新尝试。" },
		{ "deeplinkDataUpload_fail_button", "退出" }
	};

	private static string _curLangCode = string.Empty;

	/// <summary>
	/// Maps a language code to its table. It is filled in the static constructor, not inline,
	/// because an inline initializer here would run before langConf_de and every later table below
	/// it had been assigned, and would store nulls for them. Lookups are case-sensitive, since the
	/// dictionary uses the default string comparer, so "EN" does not find the "en" table.
	/// </summary>
	private static readonly Dictionary<string, Dictionary<string, string>> _allLangConf;

	/// <summary>
	/// The fields are readonly but the dictionaries are not, and _allLangConf holds these same
	/// instances. Any entry changed or added here at run time is therefore seen by GetLangByKey
	/// straight away.
	/// </summary>
	public static readonly Dictionary<string, string> langConf_de = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "Thermostat wird eingestellt" },
		{ "LoadingScreen_FlavorText02", "Bücher werden entstaubt" },
		{ "LoadingScreen_FlavorText03", "Kisten werden ausgepackt" },
		{ "LoadingScreen_FlavorText04", "Gemälde werden geradegerückt" },
		{ "LoadingScreen_FlavorText05", "Silberbesteck wird poliert" },
		{ "LoadingScreen_FlavorText06", "Böden werden gewienert" },
		{ "LoadingScreen_FlavorText07", "Kissen werden ausgeklopft" },
		{ "LoadingScreen_FlavorText08", "Topfpflanzen werden gegossen" },
		{ "LoadingScreen_FlavorText09", "Betten werden gemacht" },
		{ "LoadingScreen_FlavorText10", "Möbel werden zurechtgerückt" },
		{ "Loading_Text", "Lade … ({0}/{1}) {2} %" },
		{ "Loading_Text1", "Lade …" },
		{ "NetworkDisconnectivityBox.button", "OK" },
		{ "common.ok", "OK" },
		{ "deeplinkDataUpload_title", "Spieldaten hochladen" },
		{ "deeplinkDataUpload_content", "Danke, dass du Matchington Mansion spielst!\nDas Hochladen deiner Spieldaten für unser Tech-Team wird uns bei zukünftigen Builds helfen. Bitte lade deine Spieldaten hoch, um teilzunehmen." },
		{ "deeplinkDataUpload_button", "Hochladen" },
		{ "deeplinkDataUpload_stop_button", "Nein, danke" },
		{ "deeplinkDataUpload_success_title", "Sehr gut!" },
		{ "deeplinkDataUpload_success_content", "Spieldaten hochgeladen! Danke fürs Teilnehmen." },
		{ "deeplinkDataUpload_fail_content", "Du hast keine Internetverbindung oder die Verbindung ist schwach. Bitte überprüfe deine Einstellungen und versuche es erneut." },
		{ "deeplinkDataUpload_fail_button", "Beenden" }
	};

	/// <summary>
	/// English is also the last fallback in GetLangCode. When no other source yields a code,
	/// lookups resolve against this table.
	/// </summary>
	public static readonly Dictionary<string, string> langConf_en = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "Adjusting Thermostat" },
		{ "LoadingScreen_FlavorText02", "Dusting Books" },
		{ "LoadingScreen_FlavorText03", "Unpacking Boxes" },
		{ "LoadingScreen_FlavorText04", "Straightening Pictures" },
		{ "LoadingScreen_FlavorText05", "Polishing Silver" },
		{ "LoadingScreen_FlavorText06", "Sweeping Floor" },
		{ "LoadingScreen_FlavorText07", "Fluffing Pillows" },
		{ "LoadingScreen_FlavorText08", "Watering Plants" },
		{ "LoadingScreen_FlavorText09", "Making the Bed" },
		{ "LoadingScreen_FlavorText10", "Arranging Furniture" },
		{ "Loading_Text", "Loading...({0}/{1}) {2}%" },
		{ "Loading_Text1", "Loading..." },
		{ "NetworkDisconnectivityBox.button", "Try Again" },
		{ "common.ok", "OK" },
		{ "deeplinkDataUpload_title", "Upload Game Data" },
		{ "deeplinkDataUpload_content", "Uploading your game's data will help our team fix issues in future releases. Please upload your game data for us to check your issue." },
		{ "deeplinkDataUpload_button", "Upload" },
		{ "deeplinkDataUpload_stop_button", "No Thanks" },
		{ "deeplinkDataUpload_success_title", "Success!" },
		{ "deeplinkDataUpload_success_content", "Game data uploaded! We will contact you once we have found a fix for your issue." },
		{ "deeplinkDataUpload_fail_content", "Cannot connect to the server. Please check your internet connection." },
		{ "deeplinkDataUpload_fail_button", "Quit" }
	};

	public static readonly Dictionary<string, string> langConf_es = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "Ajustando el termostato" },
		{ "LoadingScreen_FlavorText02", "Quitando el polvo a los libros" },
		{ "LoadingScreen_FlavorText03", "Vaciando cajas de mudanza" },
		{ "LoadingScreen_FlavorText04", "Poniendo los cuadros rectos" },
		{ "LoadingScreen_FlavorText05", "Puliendo la plata" },
		{ "LoadingScreen_FlavorText06", "Barriendo el suelo" },
		{ "LoadingScreen_FlavorText07", "Ahuecando los cojines" },
		{ "LoadingScreen_FlavorText08", "Regando las plantas" },
		{ "LoadingScreen_FlavorText09", "Haciendo la cama" },
		{ "LoadingScreen_FlavorText10", "Organizando los muebles" },
		{ "Loading_Text", "Cargando... ({0}/{1}) {2} %" },
		{ "Loading_Text1", "Cargando..." },
		{ "NetworkDisconnectivityBox.button", "Vale" },
		{ "common.ok", "Vale" },
		{ "deeplinkDataUpload_title", "Subir datos de guardado" },
		{ "deeplinkDataUpload_content", "¡Gracias por jugar a Matchington Mansion!\nSi subes tus datos de guardado para que los examine nuestro equipo técnico, nos ayudarás mucho con las futuras versiones. Sube tus datos de guardado para participar." },
		{ "deeplinkDataUpload_button", "Subir" },
		{ "deeplinkDataUpload_stop_button", "No, gracias" },
		{ "deeplinkDataUpload_success_title", "¡Listo!" },
		{ "deeplinkDataUpload_success_content", "¡Datos de guardado subidos! Gracias por participar." },
		{ "deeplinkDataUpload_fail_content", "No hay conexión a internet o es débil. Comprueba la configuración y vuelve a intentarlo." },
		{ "deeplinkDataUpload_fail_button", "Salir" }
	};

	public static readonly Dictionary<string, string> langConf_fr = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "Réglage du thermostat" },
		{ "LoadingScreen_FlavorText02", "Dépoussiérage des livres" },
		{ "LoadingScreen_FlavorText03", "Déballage des cartons" },
		{ "LoadingScreen_FlavorText04", "Réajustement des tableaux" },
		{ "LoadingScreen_FlavorText05", "Polissage de l'argenterie" },
		{ "LoadingScreen_FlavorText06", "Balayage du sol" },
		{ "LoadingScreen_FlavorText07", "Ajustement des coussins" },
		{ "LoadingScreen_FlavorText08", "Arrosage des plantes" },
		{ "LoadingScreen_FlavorText09", "Rangement du lit" },
		{ "LoadingScreen_FlavorText10", "Disposition des meubles" },
		{ "Loading_Text", "Chargement... ({0}/{1}) {2} %" },
		{ "Loading_Text1", "Chargement..." },
		{ "NetworkDisconnectivityBox.button", "OK" },
		{ "common.ok", "OK" },
		{ "deeplinkDataUpload_title", "Charger les données de jeu" },
		{ "deeplinkDataUpload_content", "Merci de jouer à Matchington Mansion !\nEn chargeant tes données de jeu, tu aideras notre équipe technique à mettre au point les prochaines versions du jeu. Charge tes données de jeu pour participer." },
		{ "deeplinkDataUpload_button", "Charger" },
		{ "deeplinkDataUpload_stop_button", "Non merci" },
		{ "deeplinkDataUpload_success_title", "Terminé !" },
		{ "deeplinkDataUpload_success_content", "Données de jeu chargées ! Merci de ta participation." },
		{ "deeplinkDataUpload_fail_content", "Il n'y a pas d'Internet ou la connexion est faible... Vérifie tes réglages et réessaie." },
		{ "deeplinkDataUpload_fail_button", "Quitter" }
	};

	public static readonly Dictionary<string, string> langConf_it = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "Regolazione del termostato" },
		{ "LoadingScreen_FlavorText02", "Spolveratura dei libri" },
		{ "LoadingScreen_FlavorText03", "Apertura delle scatole" },
		{ "LoadingScreen_FlavorText04", "Raddrizzamento dei quadri" },
		{ "LoadingScreen_FlavorText05", "Lucidatura delle posate" },
		{ "LoadingScreen_FlavorText06", "Pulizia dei pavimenti" },
		{ "LoadingScreen_FlavorText07", "Sprimacciatura dei cuscini" },
		{ "LoadingScreen_FlavorText08", "Innaffiatura delle piante" },
		{ "LoadingScreen_FlavorText09", "Cambio delle lenzuola" },
		{ "LoadingScreen_FlavorText10", "Riordino dei mobili" },
		{ "Loading_Text", "Caricamento in corso... ({0}/{1}) {2}%" },
		{ "Loading_Text1", "Caricamento in corso..." },
		{ "NetworkDisconnectivityBox.button", "OK" },
		{ "common.ok", "OK" },
		{ "deeplinkDataUpload_title", "Carica dati di gioco" },
		{ "deeplinkDataUpload_content", "Grazie per aver scelto Matchington Mansion!\nCondividendo i tuoi dati di gioco con il nostro team tecnico, ci aiuterai per le versioni future. Carica i tuoi dati di gioco per partecipare." },
		{ "deeplinkDataUpload_button", "Carica" },
		{ "deeplinkDataUpload_stop_button", "No, grazie" },
		{ "deeplinkDataUpload_success_title", "Operazione completata!" },
		{ "deeplinkDataUpload_success_content", "Dati di gioco caricati! Grazie per aver partecipato." },
		{ "deeplinkDataUpload_fail_content", "Non disponi di una connessione a Internet o il segnale è debole. Verifica le tue impostazioni e riprova." },
		{ "deeplinkDataUpload_fail_button", "Abbandona" }
	};

	public static readonly Dictionary<string, string> langConf_ja = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "サーモスタットの調整" },
		{ "LoadingScreen_FlavorText02", "ダスティングブックス" },
		{ "LoadingScreen_FlavorText03", "箱を開ける" },
		{ "LoadingScreen_FlavorText04", "絵を正す" },
		{ "LoadingScreen_FlavorText05", "銀を磨く" },
		{ "LoadingScreen_FlavorText06", "床を掃除する" },
		{ "LoadingScreen_FlavorText07", "ふわふわの枕" },
		{ "LoadingScreen_FlavorText08", "植物に水を撒く" },
		{ "LoadingScreen_FlavorText09", "ベッドメイキングする" },
		{ "LoadingScreen_FlavorText10", "家具のアレンジ" },
		{ "Loading_Text", "読み込み中…({0}/{1}) {2}%" },
		{ "Loading_Text1", "読み込み中…" },
		{ "NetworkDisconnectivityBox.button", "OK" },
		{ "common.ok", "OK" },
		{ "deeplinkDataUpload_title", "ゲームデータをアップロードする" },
		{ "deeplinkDataUpload_content", "マッチングトンマンションを遊んでいただき誠にありがとうございます！\n当社の技術チームにゲームデータをアップロードすると、問題点などが速やかに見つかり解決が早くなります。 ご協力ありがとうございます。" },
		{ "deeplinkDataUpload_button", "アップロード" },
		{ "deeplinkDataUpload_stop_button", "いいえ" },
		{ "deeplinkDataUpload_success_title", "成功！" },
		{ "deeplinkDataUpload_success_content", "ゲームデータをアップロードしました！ご協力ありがとうございました。" },
		{ "deeplinkDataUpload_fail_content", "インターネットが接続されていません、または接続が弱い状態です...設定を確認して、もう一度やり直してください。" },
		{ "deeplinkDataUpload_fail_button", "退出" }
	};

	public static readonly Dictionary<string, string> langConf_ko = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "온도를 조절중입니다" },
		{ "LoadingScreen_FlavorText02", "책의 먼지를 터는 중입니다" },
		{ "LoadingScreen_FlavorText03", "박스를 열고 있어요" },
		{ "LoadingScreen_FlavorText04", "그림들을 똑바로 걸고 있어요" },
		{ "LoadingScreen_FlavorText05", "은식기를 닦고 있어요" },
		{ "LoadingScreen_FlavorText06", "바닥을 닦고 있어요" },
		{ "LoadingScreen_FlavorText07", "베개를 털고 있어요" },
		{ "LoadingScreen_FlavorText08", "화분에 물을 주고 있어요" },
		{ "LoadingScreen_FlavorText09", "침대를 정리 중이에요" },
		{ "LoadingScreen_FlavorText10", "가구를 옮기고 있어요" },
		{ "Loading_Text", "로딩중...({0}/{1}) {2}%" },
		{ "Loading_Text1", "로딩중..." },
		{ "NetworkDisconnectivityBox.button", "확인" },
		{ "common.ok", "확인" },
		{ "deeplinkDataUpload_title", "게임 데이터 업로드" },
		{ "deeplinkDataUpload_content", "행복의 저택을 플레이 해 주셔서 감사합니다!\n게임 데이터를 저희 기술팀에게 업로드 해 주시면 다음 게임 디자인에 도움을 준답니다. 게임 데이터 업로드에 참여해 주세요." },
		{ "deeplinkDataUpload_button", "업로드" },
		{ "deeplinkDataUpload_stop_button", "아니오, 감사합니다." },
		{ "deeplinkDataUpload_success_title", "성공!" },
		{ "deeplinkDataUpload_success_content", "게임데이터가 업로드 되었습니다. 참여해 주셔서 감사합니다." },
		{ "deeplinkDataUpload_fail_content", "인터넷 연결이 약합니다. 인터넷 설정 확인후 다시 시도해 주세요." },
		{ "deeplinkDataUpload_fail_button", "나가기" }
	};

	public static readonly Dictionary<string, string> langConf_pt = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "Ajustando termostato" },
		{ "LoadingScreen_FlavorText02", "Tirando pó dos livros" },
		{ "LoadingScreen_FlavorText03", "Desempacotando" },
		{ "LoadingScreen_FlavorText04", "Endireitando os quadros" },
		{ "LoadingScreen_FlavorText05", "Polindo a prata" },
		{ "LoadingScreen_FlavorText06", "Varrendo o chão" },
		{ "LoadingScreen_FlavorText07", "Afofando as almofadas" },
		{ "LoadingScreen_FlavorText08", "Regando as plantas" },
		{ "LoadingScreen_FlavorText09", "Fazendo a cama" },
		{ "LoadingScreen_FlavorText10", "Arranjando os móveis" },
		{ "Loading_Text", "Carregando...({0}/{1}) {2}%" },
		{ "Loading_Text1", "Carregando..." },
		{ "NetworkDisconnectivityBox.button", "OK" },
		{ "common.ok", "OK" },
		{ "deeplinkDataUpload_title", "Carregar dados do jogo" },
		{ "deeplinkDataUpload_content", "Obrigado por jogar Matchington Mansion!\nEnviar seus dados do jogo para nossa equipe técnica ajudará a melhorar versões futuras. Carregue seus dados do jogo para participar." },
		{ "deeplinkDataUpload_button", "Carregar" },
		{ "deeplinkDataUpload_stop_button", "Não, valeu" },
		{ "deeplinkDataUpload_success_title", "Sucesso!" },
		{ "deeplinkDataUpload_success_content", "Dados do jogo carregados! Obrigado por participar." },
		{ "deeplinkDataUpload_fail_content", "Não há Internet ou a conexão está ruim. Verifique suas configurações e tente novamente." },
		{ "deeplinkDataUpload_fail_button", "Sair" }
	};

	public static readonly Dictionary<string, string> langConf_ru = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "Настраиваем термостат" },
		{ "LoadingScreen_FlavorText02", "Чистим книги от пыли" },
		{ "LoadingScreen_FlavorText03", "Распаковываем вещи" },
		{ "LoadingScreen_FlavorText04", "Поправляем картины" },
		{ "LoadingScreen_FlavorText05", "Полируем серебро" },
		{ "LoadingScreen_FlavorText06", "Моем полы" },
		{ "LoadingScreen_FlavorText07", "Взбиваем подушки" },
		{ "LoadingScreen_FlavorText08", "Поливаем цветы" },
		{ "LoadingScreen_FlavorText09", "Заправляем кровать" },
		{ "LoadingScreen_FlavorText10", "Расставляем мебель" },
		{ "Loading_Text", "Загрузка...({0}/{1}) {2}%" },
		{ "Loading_Text1", "Загрузка..." },
		{ "NetworkDisconnectivityBox.button", "OK" },
		{ "common.ok", "OK" },
		{ "deeplinkDataUpload_title", "Загрузить данные игры" },
		{ "deeplinkDataUpload_content", "Спасибо за игру в Matchington Mansion!\nПередача игровых данных нашей команде поддержки поможет улучшить игру. Чтобы принять участие, загрузите игровые данные." },
		{ "deeplinkDataUpload_button", "Загрузить" },
		{ "deeplinkDataUpload_stop_button", "Нет, спасибо" },
		{ "deeplinkDataUpload_success_title", "Успешно!" },
		{ "deeplinkDataUpload_success_content", "Игровые данные загружены! Спасибо за участие!" },
		{ "deeplinkDataUpload_fail_content", "Подключение к интернету отсутствует или нестабильно. Проверьте настройки и попробуйте снова." },
		{ "deeplinkDataUpload_fail_button", "Выйти" }
	};

	public static readonly Dictionary<string, string> langConf_tr = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "Termostatı Ayarlama" },
		{ "LoadingScreen_FlavorText02", "Kitapların Tozunu Alma" },
		{ "LoadingScreen_FlavorText03", "Kutuları Açma" },
		{ "LoadingScreen_FlavorText04", "Resimleri Düzleştirme" },
		{ "LoadingScreen_FlavorText05", "Gümüş Cilalama" },
		{ "LoadingScreen_FlavorText06", "Yerleri Süpürme" },
		{ "LoadingScreen_FlavorText07", "Yastıkları Kabartma" },
		{ "LoadingScreen_FlavorText08", "Bitkileri Sulama" },
		{ "LoadingScreen_FlavorText09", "Yatağı Toplama" },
		{ "LoadingScreen_FlavorText10", "Mobilya Düzenleme" },
		{ "Loading_Text", "Yükleniyor...({0}/{1} ){2}%" },
		{ "Loading_Text1", "Yükleniyor..." },
		{ "NetworkDisconnectivityBox.button", "Tekrar Dene" },
		{ "common.ok", "TAMAM" },
		{ "deeplinkDataUpload_title", "Oyun Verilerini Yükle" },
		{ "deeplinkDataUpload_content", "Matchington Malikanesini oynadığın için teşekkür ederiz!\nOyun verilerini teknik ekibimize aktarmak, gelecekteki güncellemelerimizde bize yardımcı olacaktır. Lütfen katılmak için oyun verilerini yükle." },
		{ "deeplinkDataUpload_button", "Yükle" },
		{ "deeplinkDataUpload_stop_button", "Hayır Teşekkürler" },
		{ "deeplinkDataUpload_success_title", "Başarılı!" },
		{ "deeplinkDataUpload_success_content", "Oyun Verileri Yüklendi! Katıldığın için teşekkürler." },
		{ "deeplinkDataUpload_fail_content", "İnternet yok veya bağlantı zayıf ... lütfen ayarlarını kontrol et ve tekrar dene." },
		{ "deeplinkDataUpload_fail_button", "Çıkış" }
	};

	public static readonly Dictionary<string, string> langConf_zh = new Dictionary<string, string>
	{
		{ "LoadingScreen_FlavorText01", "調整恆溫器中" },
		{ "LoadingScreen_FlavorText02", "拂去書上的灰塵中" },
		{ "LoadingScreen_FlavorText03", "打開盒子中" },
		{ "LoadingScreen_FlavorText04", "整理圖片中" },
		{ "LoadingScreen_FlavorText05", "擦亮銀器中" },
		{ "LoadingScreen_FlavorText06", "清掃地板中" },
		{ "LoadingScreen_FlavorText07", "正在讓枕頭蓬鬆一點" },
		{ "LoadingScreen_FlavorText08", "幫植物澆水中" },
		{ "LoadingScreen_FlavorText09", "整理床鋪中" },
		{ "LoadingScreen_FlavorText10", "佈置傢俱中" },
		{ "Loading_Text", "正在載入...({0}/{1}) {2}%" },
		{ "Loading_Text1", "正在載入..." },
		{ "NetworkDisconnectivityBox.button", "再試一次" },
		{ "common.ok", "確定" },
		{ "deeplinkDataUpload_title", "上傳遊戲資料" },
		{ "deeplinkDataUpload_content", "感謝暢玩 Matchington Mansion！\n將遊戲資料上傳給我們的技術團隊，將有助於我們改善未來的版本。請上傳你的遊戲資料以協助我們。" },
		{ "deeplinkDataUpload_button", "上傳" },
		{ "deeplinkDataUpload_stop_button", "不了，謝謝" },
		{ "deeplinkDataUpload_success_title", "成功！" },
		{ "deeplinkDataUpload_success_content", "遊戲資料已上傳！感謝參與。" },
		{ "deeplinkDataUpload_fail_content", "沒有網路或訊號微弱......請檢查你的設定並重試。" },
		{ "deeplinkDataUpload_fail_button", "離開" }
	};

	/// <summary>
	/// Static field initializers run in textual order before this body, so every langConf_* field
	/// is already assigned when the map below is built.
	/// </summary>
	static BuiltinLangConf()
	{
		// Thirteen codes, each bound to its own table. A code returned by GetLangCode that is not
		// among them, such as one from LangConfig.langDict, makes GetLangByKey return the key
		// unchanged.
		_allLangConf = new Dictionary<string, Dictionary<string, string>>
		{
			{ "en", langConf_en },
			{ "fr", langConf_fr },
			{ "es", langConf_es },
			{ "ja", langConf_ja },
			{ "ko", langConf_ko },
			{ "pt", langConf_pt },
			{ "ru", langConf_ru },
			{ "de", langConf_de },
			{ "it", langConf_it },
			{ "zh", langConf_zh },
			{ "cn", langConf_cn },
			{ "ar", langConf_ar },
			{ "tr", langConf_tr }
		};
	}

	/// <summary>
	/// Resolves a text key to the string for the active language. It gets a code from GetLangCode,
	/// looks up that language's table and returns the entry for the key. The fallback is the key
	/// itself, so callers always get a non-exception result and can show the key when text is
	/// missing. For example, "common.ok" with code "de" gives "OK"; with an unknown code "xx" it
	/// gives "common.ok".
	/// </summary>
	public static string GetLangByKey(string key)
	{
		string empty = key;
		// A null or empty key skips every lookup and is returned as is, so null in gives null out.
		if (!string.IsNullOrEmpty(key))
		{
			string langCode = GetLangCode();
			if (!string.IsNullOrEmpty(langCode))
			{
				Dictionary<string, string> value = null;
				// An unknown language code does not fall through to English here; control drops to
				// the final return and the key comes back untranslated.
				if (_allLangConf.TryGetValue(langCode, out value))
				{
					// Checking ContainsKey before the indexer avoids the KeyNotFoundException the
					// indexer would throw for a missing key and returns the key instead.
					if (!value.ContainsKey(key))
					{
						return empty;
					}
					return value[key];
				}
			}
		}
		// Reached for an empty key, an empty code or a code with no table.
		return empty;
	}

	/// <summary>
	/// Picks the language code by priority: the code already set on LangConfig.Current, then a code
	/// stored under "curLangCode", then the mapping of Application.systemLanguage, then, on iPhone
	/// only, a check for a Chinese locale prefix. If nothing matches, it returns "en". The result
	/// is never null or empty, but it is not checked against _allLangConf.
	/// </summary>
	private static string GetLangCode()
	{
		// The live config wins, so a language chosen during the session takes effect even before
		// any stored value changes.
		if (LangConfig.Current != null && !string.IsNullOrEmpty(LangConfig.Current.CurLangCode))
		{
			return LangConfig.Current.CurLangCode;
		}
		// Read through PlayerPrefsUtils with a null default, so an absent entry and an empty one
		// both fall through to the system-language step.
		string savedLangCode = PlayerPrefsUtils<LangConfig>.Get("curLangCode", (string)null);
		if (!string.IsNullOrEmpty(savedLangCode))
		{
			return savedLangCode;
		}
		// Application.systemLanguage is Unity's enum for the device language. Only languages that
		// LangConfig.langDict lists produce a code here; any other language moves on to the
		// platform check.
		if (LangConfig.langDict.ContainsKey(Application.systemLanguage))
		{
			return LangConfig.langDict[Application.systemLanguage];
		}
		// The extra locale check runs only on iPhone builds; every other platform with an unmapped
		// system language goes straight to "en".
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string text2 = string.Empty;
			// "zh-Hans" must be tested before "zh" because it also starts with "zh"; with the
			// order swapped, a "zh-Hans" locale would get "zh" instead of "cn". Both tests use the
			// invariant culture, so the match does not depend on the device's culture settings.
			if (text2.Trim().StartsWith("zh-Hans", StringComparison.InvariantCulture))
			{
				return "cn";
			}
			if (text2.Trim().StartsWith("zh", StringComparison.InvariantCulture))
			{
				return "zh";
			}
		}
		// Final fallback, and the one step that does not depend on stored or device state.
		return "en";
	}
}
