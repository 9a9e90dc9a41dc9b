// Stand-in of the game's server: in-memory state behind the HTTP API and the battle socket, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Auth;
using TelsaFen.MeldaVel.Protocol.Battle;
using TelsaFen.MeldaVel.Protocol.Creatures;
using TelsaFen.MeldaVel.Protocol.Encounters;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Notify;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Purchases;
using TelsaFen.MeldaVel.Protocol.Queue;
using TelsaFen.MeldaVel.Protocol.Rewards;
using Thrift.Protocol;
using Thrift.Transport;

namespace GameServer
{
  /// <summary>
  /// The game's server for one guest account ("g-1") and three other players, seeded at construction.
  /// HTTP on http://127.0.0.1:{HttpPort}/ (and localhost), battles on TCP 127.0.0.1:{BattlePort}.
  /// </summary>
  public sealed class Server : IDisposable
  {
    /// <summary>Milliseconds a battle lasts after READY; then the final packet goes out.</summary>
    public int BattleTime = 90000;
    /// <summary>Polls of GET /v1/battle/queue/query answered QueueEmpty before the pass against a player (0: the enqueue answers it); the AI answers at once.</summary>
    public int QueueWait = 3;
    public int HttpPort { get; private set; }
    public int BattlePort { get; private set; }
    /// <summary>The guest's account, for tests to read.</summary>
    public Acc Me { get { return accs[0]; } }
    /// <summary>Requests ("GET /v1/path") answered 503 while listed, as a server failing on that one call; a test sets a new array.</summary>
    public string[] Failing = new string[0];

    private static readonly int[] OwnedTypes = { 1, 2, 5, 12, 13 };
    private static readonly int[] AllTypes = { 1, 2, 3, 4, 5, 12, 13 };
    private const int ComboSkillId = 28;

    private readonly object gate = new object();
    private readonly HttpListener http = new HttpListener();
    private readonly TcpListener battle;
    private readonly List<TcpClient> conns = new List<TcpClient>();
    private readonly List<Acc> accs = new List<Acc>();
    private readonly Acc ai;
    private readonly List<Mark> marks = new List<Mark>();
    private readonly Dictionary<string, Fight> fights = new Dictionary<string, Fight>();
    private readonly HashSet<string> tokens = new HashSet<string>();
    private readonly HashSet<string> googleIds = new HashSet<string>();
    private readonly List<string> requests = new List<string>();
    private PassEntity queued;
    private int waitsLeft;
    private readonly List<ActionEntity> actions = new List<ActionEntity>();
    private long seq = 100;
    private string lastToken;
    private bool stopped;

    public sealed class Acc
    {
      public PlayerEntity P;
      public List<CreatureEntity> Creatures = new List<CreatureEntity>();
      public List<AbilityEntity> Abilities = new List<AbilityEntity>();
      public List<PlayerMessageEntity> Inbox = new List<PlayerMessageEntity>();
      public List<RewardEntity> Rewards = new List<RewardEntity>();
      public double Lat, Lng;
      public bool HasPos, Visible = true;
      public long Selected;
      public NotifyTokenEntity Notify;
    }

    private sealed class Mark { public MarkerEntity M; public double DLat, DLng; }

    private sealed class Fight
    {
      public PassEntity Pass;
      public string Self, Opp;
      public bool Ai, Over;
      public long EndsAt;
      public Timer Timer, Mana;
      public Stream Out;
      public Dictionary<string, CharacterEntity> Chars;
      public EncounterEntity Encounter;
    }

    private sealed class Fail : Exception { public readonly int Code; public Fail(int code) { Code = code; } }

    public Server(int httpPort, int battlePort = 0)
    {
      if (httpPort == 0)
      {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        httpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
      }
      HttpPort = httpPort;
      http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
      http.Prefixes.Add("http://localhost:" + httpPort + "/");
      battle = new TcpListener(IPAddress.Loopback, battlePort);

      var me = NewAcc(1, "g-1", "Guest", "US", 0, 1);
      me.P.Resource1 = 150; // an upgrade (100) or two leaves the guest short of gold
      me.P.CollectionRank.CurrentPoints = 90; // one win or upgrade short of collection rank 2
      me.P.Resource2 = 100;
      me.Selected = me.Creatures[0].Id;
      me.Abilities.Add(Ability(99, 3, 1, 3)); // in the collection, not in the deck
      accs.Add(me);
      accs.Add(NewAcc(2, "p-2", "Ayla", "US", 120, 2));
      accs.Add(NewAcc(3, "p-3", "Borin", "DE", 80, 3));
      accs.Add(NewAcc(4, "p-4", "Cato", "US", 40, 4));
      ai = NewAcc(0, "ai", "Trainer", "US", 0, 1);
      double[] d = { 0.0005, 0.0003, -0.0008, 0.0006, 0.0012, -0.001 };
      for (int i = 1; i < 4; i++) { accs[i].Lat = d[2 * i - 2]; accs[i].Lng = d[2 * i - 1]; }

      long now = Now();
      me.Inbox.Add(new PlayerMessageEntity { MessageType = PlayerMessageType.NotifyType, Title = "Welcome", Message = "Welcome to the arena!", SenderDisplayName = "Ayla", SenderPlayerId = "p-2", MessageUuid = "msg-1", At = now - 3600000 });
      me.Inbox.Add(new PlayerMessageEntity { MessageType = PlayerMessageType.PrivateType, Title = "Borin", Message = "Fight me near the park.", SenderDisplayName = "Borin", SenderPlayerId = "p-3", MessageUuid = "msg-2", At = now - 600000 });
      me.Inbox.Add(new PlayerMessageEntity { MessageType = PlayerMessageType.BattleType, Title = "Cato", Message = "", SenderDisplayName = "Cato", SenderPlayerId = "p-4", MessageUuid = "msg-3", At = now - 1800000 });
      me.Rewards.Add(Reward(1, "Winner", "Win %current battles", 1, new List<int> { 1, 5, 10 }, new List<int> { 5, 10, 20 }));
      me.Rewards.Add(Reward(4, "Photographer", "Take %current photo in AR", 0, new List<int> { 1 }, new List<int> { 10 }));
      me.Rewards.Add(Reward(10, "Critic", "Rate the game %current time", 0, new List<int> { 1 }, new List<int> { 10 }));
      double[] m = { 0.0002, 0, 0, 0.001, -0.003, 0.002 };
      for (int r = 1; r <= 3; r++) marks.Add(NewMark(r, m[2 * r - 2], m[2 * r - 1]));
      marks[2].M.CurrentClaimer = new MarkerClaimerEntity { PlayerId = "p-2", PlayerIndexId = 2, CharacterType = accs[1].Creatures[0].TypeId, CreatureIndexId = accs[1].Creatures[0].Id, EndsAt = now + 600000, Resource2 = 10 * marks[2].M.RankId };
    }

    /// <summary>Every battle action received so far, in order.</summary>
    public ActionEntity[] Actions { get { lock (gate) return actions.ToArray(); } }

    /// <summary>The battle state of that tag in the latest fight that has it.</summary>
    public CharacterEntity Character(string battleTag)
    {
      lock (gate) return fights.Values.LastOrDefault(f => f.Chars.ContainsKey(battleTag))?.Chars[battleTag];
    }

    /// <summary>The guest's decks keep only their first n abilities.</summary>
    public void TrimDecks(int n)
    {
      lock (gate) foreach (var cr in accs[0].Creatures) cr.ActiveAbilities = cr.ActiveAbilities.Take(n).ToList();
    }

    /// <summary>That player concedes the latest fight that has the tag (a test plays the other player's part).</summary>
    public void Concede(string battleTag)
    {
      lock (gate)
      {
        var f = fights.Values.Last(x => x.Chars.ContainsKey(battleTag));
        if (!f.Over) Final(f, battleTag);
      }
    }

    public void Start()
    {
      http.Start();
      battle.Start();
      BattlePort = ((IPEndPoint)battle.LocalEndpoint).Port;
      new Thread(HttpLoop) { IsBackground = true, Name = "GameServer http" }.Start();
      new Thread(BattleLoop) { IsBackground = true, Name = "GameServer battle" }.Start();
    }

    public void Dispose()
    {
      lock (gate)
      {
        if (stopped) return;
        stopped = true;
        foreach (var f in fights.Values) { f.Timer?.Dispose(); f.Mana?.Dispose(); }
        foreach (var c in conns) c.Close();
      }
      try { http.Close(); } catch (Exception) { }
      try { battle.Stop(); } catch (Exception) { }
    }

    /// <summary>"VERB /path" of every request so far, in order of arrival.</summary>
    public string[] Requests() { lock (gate) return requests.ToArray(); }

    /// <summary>The player's own inbox list; change it only while no request is running.</summary>
    public List<PlayerMessageEntity> InboxOf(string playerId) { lock (gate) return Player(playerId).Inbox; }

    #region Seed

    private Acc NewAcc(long id, string playerId, string name, string country, int elo, int creatureType)
    {
      var a = new Acc
      {
        P = new PlayerEntity
        {
          Id = id, PlayerId = playerId, DisplayName = name, CountryCode = country, Resource1 = 500, Resource2 = 20,
          CollectionRank = new CollectionRankEntity { CurrentPoints = 0 },
          EloRank = new EloRankEntity { CurrentPoints = elo },
          Energy = new PlayerEnergyEntity { CurrentEnergy = 20, RootEnergy = 20, RefreshesIn = 0 },
        }
      };
      foreach (var t in OwnedTypes) a.Abilities.Add(Ability(seq++, t, 1, 3));
      a.Creatures.Add(NewCreature(creatureType, a));
      Climb(a.P);
      return a;
    }

    /// <summary>Current and Nxt of both ranks follow the points, by the meta's own rank tables.</summary>
    private static void Climb(PlayerEntity p)
    {
      var c = CollectionRanks().CollectionRanks.Select(x => x.RankLayer).ToList();
      var l = Leagues().LeagueRanks.Select(x => x.RankLayer).ToList();
      p.CollectionRank.Current = c.Last(x => x.RequiredPoints <= p.CollectionRank.CurrentPoints);
      p.CollectionRank.Nxt = c.FirstOrDefault(x => x.RequiredPoints > p.CollectionRank.CurrentPoints);
      p.EloRank.Current = l.Last(x => x.RequiredEloPoints <= p.EloRank.CurrentPoints);
      p.EloRank.Nxt = l.FirstOrDefault(x => x.RequiredEloPoints > p.EloRank.CurrentPoints);
    }

    private CreatureEntity NewCreature(int type, Acc owner)
    {
      return new CreatureEntity
      {
        Id = seq++, TypeId = type,
        Spec = new CreatureSpecEntity { Root = Character(type), Diff = new CharacterEntity { Id = type, InvalidSkills = new List<int>() } },
        ActiveAbilities = owner.Abilities.Take(5).Select(x => x.Id).ToList(),
      };
    }

    private static CharacterEntity Character(int type)
    {
      return new CharacterEntity { Id = type, Health = 100 + 10 * type, Resource = 10, Attack = 10 + type, Defence = 5 + type, Rps = 1, MaxSkills = 5, InvalidSkills = new List<int>() };
    }

    private static AbilityEntity Ability(long id, int type, int rank, int stack)
    {
      return new AbilityEntity
      {
        Id = id, TypeId = type, RarityId = type >= 12 ? 2 : 1, StackSize = stack,
        Spec = new AbilitySpecEntity
        {
          Root = Skill(type), Current = Skill(type),
          Meta = new AbilityMetaEntity { Title = "Ability " + type, Description = "Skill " + type, Animations = Enumerable.Range(1, 8).ToDictionary(i => i, i => 3) },
        },
        CurrentRank = Rank(rank),
        NextRank = rank < 5 ? Rank(rank + 1) : null,
      };
    }

    private static AbilityRankEntity Rank(int r)
    {
      return new AbilityRankEntity
      {
        Rank = r, StackSize = 2 * (r - 1), Resource1Uprank = 100 * (r - 1), CollectionRate = 10 * r,
        ValuesDiff = new Dictionary<int, AbilityRankValueEntity>(), ApplyTimeDiff = new Dictionary<int, AbilityRankValueEntity>(), EffectTimeDiff = new Dictionary<int, AbilityRankValueEntity>(),
      };
    }

    /// <summary>Skill of an ability type (or of the combo, 28): its id is the type id, which the client casts by.</summary>
    private static SkillEntity Skill(int type)
    {
      EffectEntity e;
      SkillMetaType meta = SkillMetaType.Attack;
      switch (type)
      {
        case 2: e = Effect("health", true, 12, -1); meta = SkillMetaType.Heal; break;
        case 4: e = Effect("attack", false, -2, 5000); meta = SkillMetaType.Debuff; break;
        case 5: e = Effect("attack", true, 3, 5000); meta = SkillMetaType.Buff; break;
        case 12: e = Effect("defence", false, -3, 5000); meta = SkillMetaType.Debuff; break;
        case 13: e = Effect("health", false, -15, -1); break;
        case ComboSkillId: e = Effect("health", false, -20, -1); break;
        default: e = Effect("health", false, -10, -1); break;
      }
      return new SkillEntity { Id = type, MetaType = meta, Effects = new List<EffectEntity> { e }, ResourceCost = 2, RechargeTime = 1000, CastTime = 500 };
    }

    /// <summary>A positive value is an Add; a negative one is the other change type with its absolute value.</summary>
    private static EffectEntity Effect(string parameter, bool self, int value, int time)
    {
      return new EffectEntity
      {
        TargetParameter = parameter, Target = self ? EffectTarget.Self : (EffectTarget)1,
        ChangeType = value >= 0 ? EffectChangeType.Add : (EffectChangeType)1, Value = Math.Abs(value), ApplyTime = -1, EffectTime = time,
      };
    }

    private static ComboListEntity Combos()
    {
      // One combo per card count (1 to a hand of 4): the client indexes them by count - 1.
      return new ComboListEntity { SpecValues = Enumerable.Range(1, 4).Select(_ => new ComboSpecEntity { Current = Skill(ComboSkillId) }).ToList() };
    }

    private static BoxDefEntity Box(int b)
    {
      return new BoxDefEntity
      {
        BoxRankId = b, EnergyDiff = b <= 3 ? 2 * b : 0, Resouce2Cost = 20 * b,
        R1Value = new IntRangeEntity(2, 3), R2Value = new IntRangeEntity(b > 1 ? 1 : 0, 1), R3Value = new IntRangeEntity(0, 0),
        Resource1Value = new IntRangeEntity(50 * b, 100 * b), Resource2Value = new IntRangeEntity(b > 3 ? b : 0, b),
        ExpiresAtMinutes = -1, ClaimsInMunutes = 5 * b,
      };
    }

    /// <summary>The tutorial chest as the map shows it: below rank 4, 7-9 gold and one common card; from rank 4, 30-36 gold and one card of each rarity (the accounts hold rarities 1 and 2).</summary>
    private static BoxDefEntity TutorialBox(int b)
    {
      return new BoxDefEntity { R1Value = new IntRangeEntity(1, 1), R2Value = new IntRangeEntity(b < 4 ? 0 : 1, b < 4 ? 0 : 1), Resource1Value = b < 4 ? new IntRangeEntity(7, 9) : new IntRangeEntity(30, 36), Resource2Value = new IntRangeEntity(0, 0) };
    }

    private static Resource1Entity Gold()
    {
      return new Resource1Entity { R1Value = 100, R2Value = 500, R3Value = 1200, R1ValueResource2Cost = 10, R2ValueResource2Cost = 45, R3ValueResource2Cost = 100, R1ValueResource2Factor = 10, R2ValueResource2Factor = 11.1, R3ValueResource2Factor = 12 };
    }

    private static RewardEntity Reward(int id, string title, string summary, int current, List<int> ranks, List<int> gems)
    {
      return new RewardEntity { Id = id, Current = current, ReceivedCurrent = 0, CompletedAt = 0, Spec = new RewardSpecEntity { Id = id, Title = title, Summary = summary, Ranks = ranks, Resource2 = gems } };
    }

    private Mark NewMark(int rank, double dLat, double dLng)
    {
      var box = new RankedBoxEntity { CollectionRankId = 1, BoxContents = Box(rank) };
      return new Mark { DLat = dLat, DLng = dLng, M = new MarkerEntity { Uuid = "m-" + seq++, RankId = rank, CreatedAt = Now(), RankedContents = box } };
    }

    #endregion

    #region HTTP

    private void HttpLoop()
    {
      while (true)
      {
        HttpListenerContext x;
        try { x = http.GetContext(); }
        catch (Exception) { return; }
        ThreadPool.QueueUserWorkItem(_ => Handle(x));
      }
    }

    private void Handle(HttpListenerContext x)
    {
      int code = 200;
      string type = "application/x-thrift";
      byte[] reply;
      try
      {
        var req = x.Request;
        var input = new MemoryStream();
        req.InputStream.CopyTo(input);
        string auth = req.Headers["Authorization"] ?? "";
        object r;
        lock (gate)
        {
          requests.Add(req.HttpMethod + " " + req.Url.AbsolutePath);
          if (Array.IndexOf(Failing, req.HttpMethod + " " + req.Url.AbsolutePath) >= 0) throw new Fail(503);
          var call = new Call(req.HttpMethod, req.Url.AbsolutePath, req.QueryString, input.ToArray(), auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7)));
          r = Route(call);
        }
        if (r is TBase t) reply = Bytes(t);
        else if (r is string s) { reply = Encoding.UTF8.GetBytes(s); type = s.StartsWith("<") ? "text/xml" : "text/plain"; }
        else reply = new byte[0];
      }
      catch (Fail f) { code = f.Code; reply = Bytes(new ErrorEntity()); }
      catch (Exception e) { code = 500; reply = Bytes(new ErrorEntity()); Console.Error.WriteLine("GameServer: " + e); }
      try
      {
        x.Response.StatusCode = code;
        x.Response.ContentType = type;
        x.Response.ContentLength64 = reply.Length;
        x.Response.OutputStream.Write(reply, 0, reply.Length);
        x.Response.Close();
      }
      catch (Exception) { }
    }

    private sealed class Call
    {
      public readonly string Verb;
      public readonly string[] Path;
      public readonly NameValueCollection Query;
      public readonly byte[] Body;
      public readonly bool Authed;
      private readonly Dictionary<string, string> vars = new Dictionary<string, string>();

      public Call(string verb, string path, NameValueCollection query, byte[] body, bool authed)
      {
        Verb = verb;
        Path = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
        Query = query;
        Body = body;
        Authed = authed;
      }

      /// <summary>Matches the verb and a path template ({name} takes one segment, a final * the rest); an auth route answers 401 without a known Bearer token.</summary>
      public bool Is(string verb, string template, bool auth = true)
      {
        if (verb != Verb) return false;
        var t = template.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        bool rest = t.Length > 0 && t[t.Length - 1] == "*";
        if (rest ? Path.Length < t.Length : Path.Length != t.Length) return false;
        vars.Clear();
        for (int i = 0; i < t.Length; i++)
        {
          if (t[i] == "*") break;
          if (t[i].StartsWith("{")) vars[t[i].Trim('{', '}')] = Path[i];
          else if (t[i] != Path[i]) return false;
        }
        if (auth && !Authed) throw new Fail(401);
        return true;
      }

      public string S(string name) { return vars.TryGetValue(name, out var v) ? v : Query[name]; }
      public long L(string name) { return long.TryParse(S(name), out var v) ? v : throw new Fail(400); }
      public int I(string name) { return (int)L(name); }
      public double D(string name) { return double.TryParse((S(name) ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : throw new Fail(400); }
      public T Read<T>() where T : TBase, new() { try { return Parse<T>(Body); } catch (Exception) { throw new Fail(400); } }
    }

    private object Route(Call c)
    {
      var me = accs[0];
      var p = me.P;
      // Sign-in, meta and the two outside services (ip, country) that the client may point here.
      if (c.Is("GET", "/compatibility", false)) return new CompatibilityEntity { IsCompatible = c.S("version") == "19", TilesUrlFormat = "http://127.0.0.1:" + HttpPort + "/tiles/{zoom}/{x}/{y}.png" };
      if (c.Is("POST", "/v1/auth", false)) { c.Read<AuthEntity>(); return AuthResult(); }
      if (c.S("is_exists") != null && c.Is("PUT", "/v1/auth/connect/google")) return new BoolEntity { Enabled = googleIds.Contains(c.S("is_exists")) };
      if (c.Is("PUT", "/v1/auth/connect/{network}", false)) return Connect(c.S("network"), c.Read<AuthEntity>());
      if (c.Is("GET", "/v1/meta/collection/ranks", false)) return CollectionRanks();
      if (c.Is("GET", "/v1/meta/leagues/ranks", false)) return Leagues();
      // Content: a league's arena bundle, a blank placeholder (an empty file, as the included arena1), listed as JSON and served.
      if (c.Is("GET", "/v1/bundles/league/{leagueId}", false)) return "{\"bundles\":[{\"file_name\":\"arena" + c.I("leagueId") + "\",\"file_url\":\"http://127.0.0.1:" + HttpPort + "/v1/bundles/league/" + c.I("leagueId") + "/arena\",\"size_bytes\":0,\"md5_hash\":\"" + Convert.ToHexString(System.Security.Cryptography.MD5.HashData(new byte[0])) + "\"}]}";
      if (c.Is("GET", "/v1/bundles/league/{leagueId}/arena", false)) return null;
      if (c.Is("GET", "/v1/meta/creatures/types")) return new CreaturesTypesListEntity { CreaturesTypes = Enumerable.Range(1, 8).Select(t => new CreatureTypeEntity { TypeId = t, Resource2Cost = TypeCost(t) }).ToList() };
      if (c.Is("GET", "/v1/utils/meta/refresh", false)) return null;
      if (c.Is("GET", "/", false)) return "127.0.0.1";
      if (c.Is("GET", "/xml/{ip}", false)) return "<Response><IP>" + c.S("ip") + "</IP><CountryCode>" + p.CountryCode + "</CountryCode></Response>";

      // The player.
      if (c.Is("GET", "/v1/player/self")) { p.Energy.RefreshesIn = 300L * (p.Energy.RootEnergy - p.Energy.CurrentEnergy); return p; }
      if (c.Is("PUT", "/v1/player/point/self"))
      {
        me.Lat = c.D("lat"); me.Lng = c.D("lng"); me.HasPos = true; me.Visible = c.S("is_visible") != "false";
        return new PlayerMarkerEntity { PlayerIndexId = p.Id, PlayerId = p.PlayerId, CharacterType = Creature(me, me.Selected).TypeId, Lat = me.Lat, Lng = me.Lng };
      }
      if (c.Is("PUT", "/v1/player/country/{country}")) { p.CountryCode = c.S("country"); return null; }
      if (c.Is("PUT", "/v1/player/selected/creature/self")) { me.Selected = Creature(me, c.L("id")).Id; return new LongEntity(); }
      if (c.Is("GET", "/v1/player/{playerId}/image")) { Player(c.S("playerId")); return new StrEntity { Contents = "" }; }
      if (c.Is("PUT", "/v1/notify/register/self")) { me.Notify = c.Read<NotifyTokenEntity>(); return null; }
      if (c.Is("GET", "/v1/player/energy/refresh/ads/available")) return new BoolEntity { Enabled = true };
      if (c.Is("PUT", "/v1/player/energy/refresh/ads"))
      {
        int added = Math.Min(5, p.Energy.RootEnergy - p.Energy.CurrentEnergy);
        p.Energy.CurrentEnergy += added;
        return new IntEntity { Id = added };
      }
      if (c.Is("GET", "/v1/player/energy/refresh/amount/{amount}")) return new IntEntity { Id = Positive(c.I("amount")) };
      if (c.Is("PUT", "/v1/player/energy/refresh/amount/{amount}"))
      {
        int amount = Positive(c.I("amount"));
        Pay(0, amount);
        p.Energy.CurrentEnergy += amount;
        return new IntEntity { Id = amount };
      }

      // Inbox.
      if (c.Is("GET", "/v1/player/inbox/self")) return new PlayerInboxEntity { Inbox = me.Inbox };
      if (c.Is("DELETE", "/v1/player/inbox/message/{uuid}"))
      {
        if (me.Inbox.RemoveAll(m => m.MessageUuid == c.S("uuid")) == 0) throw new Fail(404);
        return new PlayerInboxEntity { Inbox = me.Inbox };
      }
      if (c.Is("PUT", "/v1/player/inbox/{receiverId}/private"))
      {
        var to = Player(c.S("receiverId"));
        var m = c.Read<PlayerMessageEntity>();
        m.SenderDisplayName = p.DisplayName;
        m.SenderPlayerId = p.PlayerId;
        m.MessageUuid = "msg-" + seq++;
        m.At = Now();
        if (string.IsNullOrEmpty(m.Title)) m.Title = p.DisplayName;
        to.Inbox.Add(m);
        return m;
      }

      // Leaderboards and players nearby.
      if (c.Is("GET", "/v1/players/top/world") || c.Is("GET", "/v1/players/top/weekly")) return Top(accs);
      if (c.Is("GET", "/v1/players/top/country/{country}")) return Top(accs.Where(a => a.P.CountryCode == c.S("country")));
      if (c.Is("GET", "/v1/players/top/facebook")) return Top(accs.Where(a => !string.IsNullOrEmpty(a.P.PlayerFacebookId)));
      if (c.Is("GET", "/v1/players/nearby", false))
      {
        double lat = c.D("lat"), lng = c.D("lng");
        var near = accs.Skip(1).Where(a => a.Visible).Select(a => new PlayerMarkerEntity { PlayerIndexId = a.P.Id, PlayerId = a.P.PlayerId, CharacterType = a.Creatures[0].TypeId, Lat = lat + a.Lat, Lng = lng + a.Lng });
        return new MarkersEntity { Markers = new List<MarkerEntity>(), Players = near.ToList() };
      }

      // Markers: placed around the position asked for.
      if (c.Is("GET", "/v1/markers"))
      {
        double lat = c.D("lat"), lng = c.D("lng");
        foreach (var k in marks) { k.M.Lat = lat + k.DLat; k.M.Lng = lng + k.DLng; }
        return new MarkersEntity { Markers = marks.Select(k => k.M).ToList(), Players = new List<PlayerMarkerEntity>() };
      }
      if (c.Is("PUT", "/v1/marker/{uuid}/claim/creature/{creatureId}"))
      {
        var k = Marker(c.S("uuid"));
        var creature = Creature(me, c.L("creatureId"));
        // A rival's claim is taken over for the gems it is worth; an unclaimed chest costs energy.
        var rival = k.M.CurrentClaimer;
        if (rival != null && rival.PlayerIndexId == p.Id) throw new Fail(403);
        Pay(0, rival == null ? 0 : rival.Resource2, rival == null ? k.M.RankedContents.BoxContents.EnergyDiff : 0);
        k.M.CurrentClaimer = new MarkerClaimerEntity { PlayerId = p.PlayerId, PlayerIndexId = p.Id, CharacterType = creature.TypeId, CreatureIndexId = creature.Id, EndsAt = Now() + k.M.RankedContents.BoxContents.ClaimsInMunutes * 60000L, Resource2 = 10 * k.M.RankId };
        creature.CurrentClaim = new CreatureClaimEntity { EndsAt = k.M.CurrentClaimer.EndsAt, MarkerEntity = k.M };
        return new MarkersEntity { Markers = new List<MarkerEntity> { k.M }, Players = new List<PlayerMarkerEntity>() };
      }
      if (c.Is("PUT", "/v1/marker/{uuid}/claim/instant"))
      {
        var k = Marker(c.S("uuid"));
        var claim = k.M.CurrentClaimer;
        if (claim == null || claim.PlayerIndexId != p.Id) throw new Fail(403);
        Pay(0, claim.Resource2);
        claim.EndsAt = Now();
        foreach (var cr in me.Creatures.Where(x => x.CurrentClaim != null && x.CurrentClaim.MarkerEntity.Uuid == k.M.Uuid)) cr.CurrentClaim.EndsAt = claim.EndsAt;
        return new MarkersEntity { Markers = new List<MarkerEntity> { k.M }, Players = new List<PlayerMarkerEntity>() };
      }
      if (c.Is("PUT", "/v1/marker/{uuid}/apply"))
      {
        var k = Marker(c.S("uuid"));
        var claim = k.M.CurrentClaimer;
        int energy = 0;
        if (claim == null) Pay(0, 0, energy = k.M.RankedContents.BoxContents.EnergyDiff);
        else if (claim.PlayerIndexId != p.Id || claim.EndsAt > Now()) throw new Fail(403);
        foreach (var cr in me.Creatures.Where(x => x.CurrentClaim != null && x.CurrentClaim.MarkerEntity.Uuid == k.M.Uuid)) cr.CurrentClaim = null;
        // The opened chest goes; a fresh one takes its place.
        marks[marks.IndexOf(k)] = NewMark(k.M.RankId, k.DLat, k.DLng);
        return new PurchaseEntity { BoxContents = Grant(me, Box(k.M.RankId)), BoxRankId = k.M.RankId, EnergyDiff = -energy };
      }

      // Creatures and abilities.
      if (c.Is("GET", "/v1/creatures/self")) return new CreaturesListEntity { Creatures = me.Creatures };
      if (c.Is("POST", "/v1/creature/unlock/{cId}"))
      {
        int type = c.I("cId");
        if (type < 1 || type > 8) throw new Fail(404);
        if (me.Creatures.Any(x => x.TypeId == type)) throw new Fail(403);
        Pay(0, TypeCost(type));
        var creature = NewCreature(type, me);
        me.Creatures.Add(creature);
        return creature;
      }
      if (c.Is("PUT", "/v1/creature/{id}"))
      {
        var creature = Creature(me, c.L("id"));
        var sent = c.Read<CreatureEntity>();
        if (sent.ActiveAbilities != null) creature.ActiveAbilities = sent.ActiveAbilities.Where(id => me.Abilities.Any(a => a.Id == id)).ToList();
        return creature;
      }
      if (c.Is("GET", "/v1/abilities/self")) return AbilitiesOf(me, null);
      if (c.Is("PUT", "/v1/ability/{id}/upgrade"))
      {
        var a = me.Abilities.FirstOrDefault(x => x.Id == c.L("id")) ?? throw new Fail(404);
        if (a.NextRank == null) throw new Fail(403);
        Pay(a.NextRank.Resource1Uprank, 0);
        p.CollectionRank.CurrentPoints += a.NextRank.CollectionRate - a.CurrentRank.CollectionRate;
        Climb(p);
        int rank = a.NextRank.Rank;
        a.CurrentRank = Rank(rank);
        a.NextRank = rank < 5 ? Rank(rank + 1) : null;
        return new AbilitiesListEntity { Abilities = new List<AbilityEntity> { a }, NonExistentOpt = new List<AbilityEntity>(), ComboSpecs = Combos() };
      }

      // Purchases with in-game currency; real money (inner and store receipts) is never granted.
      if (c.Is("PUT", "/v1/purchase/resource2/*")) return new IntEntity { Id = 0 };
      if (c.Is("PUT", "/v1/purchase/box/initial")) return new InitialBoxEntity { Abilities = AbilitiesOf(me, null) };
      if (c.Is("PUT", "/v1/purchase/box/rank/{rankId}"))
      {
        int rank = c.I("rankId");
        if (rank < 1 || rank > 6) throw new Fail(404);
        Pay(0, Box(rank).Resouce2Cost);
        return new PurchaseEntity { BoxContents = Grant(me, Box(rank)), BoxRankId = rank, EnergyDiff = 0 };
      }
      if (c.Is("PUT", "/v1/purchase/box/tutorial/step/{stepId}")) { int rank = c.I("stepId"); if (rank < 1 || rank > 6) throw new Fail(404); return new PurchaseEntity { BoxContents = Grant(me, TutorialBox(rank)), BoxRankId = rank, EnergyDiff = 0 }; }
      if (c.Is("GET", "/v1/purchase/resource1/amount/{amount}/resource2")) return new IntEntity { Id = (Positive(c.I("amount")) + 9) / 10 };
      if (c.Is("PUT", "/v1/purchase/resource1/amount/{amount}"))
      {
        int amount = Positive(c.I("amount"));
        Pay(0, (amount + 9) / 10);
        p.Resource1 += amount;
        return new IntEntity { Id = amount };
      }
      if (c.Is("PUT", "/v1/purchase/resource1/rank/{rankId}"))
      {
        var g = Gold();
        int[] gold = { g.R1Value, g.R2Value, g.R3Value }, cost = { g.R1ValueResource2Cost, g.R2ValueResource2Cost, g.R3ValueResource2Cost };
        int i = c.I("rankId") - 1;
        if (i < 0 || i > 2) throw new Fail(404);
        Pay(0, cost[i]);
        p.Resource1 += gold[i];
        return new IntEntity { Id = gold[i] };
      }

      // Rewards.
      if (c.Is("GET", "/v1/rewards/self")) return Rewards(me);
      if (c.Is("PUT", "/v1/reward/type/{typeId}"))
      {
        var rw = me.Rewards.FirstOrDefault(x => x.Spec.Id == c.L("typeId")) ?? throw new Fail(404);
        rw.Current++;
        return Rewards(me);
      }
      if (c.Is("PUT", "/v1/reward/{id}/apply/{rankId}"))
      {
        var rw = me.Rewards.FirstOrDefault(x => x.Id == c.L("id")) ?? throw new Fail(404);
        int rank = c.I("rankId");
        if (rank < 1 || rank > rw.Spec.Ranks.Count) throw new Fail(404);
        if (rank != rw.ReceivedCurrent + 1 || rw.Current < rw.Spec.Ranks[rank - 1]) throw new Fail(412);
        int gems = rw.Spec.Resource2[rank - 1];
        p.Resource2 += gems;
        rw.ReceivedCurrent = rank;
        if (rank == rw.Spec.Ranks.Count) rw.CompletedAt = Now();
        return new IntEntity { Id = gems };
      }

      // Battles.
      if (c.Is("POST", "/v1/battle/enqueue"))
      {
        queued = Enqueue(me, c.Read<EnqueueEntity>());
        return (waitsLeft = queued.Players.Values.Any(x => x.IsAi) ? 0 : QueueWait) > 0 ? new PassEntity { Result = QueueResultType.QueueEmpty } : queued;
      }
      if (c.Is("GET", "/v1/battle/queue/query")) return queued != null && waitsLeft-- > 0 ? new PassEntity { Result = QueueResultType.QueueEmpty } : queued ?? new PassEntity { Result = QueueResultType.Timeout };
      if (c.Is("PUT", "/v1/battle/dequeue")) { queued = null; return null; }
      if (c.Is("GET", "/v1/encounter/{arenaId}")) return (fights.TryGetValue(c.S("arenaId"), out var f) ? f.Encounter : null) ?? throw new Fail(404);

      throw new Fail(404);
    }

    private AuthResultEntity AuthResult()
    {
      if (lastToken == null)
      {
        lastToken = "t-" + Guid.NewGuid().ToString("N");
        tokens.Add(lastToken);
      }
      return new AuthResultEntity { AccessToken = lastToken, BattleKey = "bk-" + accs[0].P.Id, PlayerIndexId = accs[0].P.Id };
    }

    /// <summary>Binds a network id to the account the client names (UnboundPlayerId) and answers with that same account.</summary>
    private AuthResultEntity Connect(string network, AuthEntity auth)
    {
      var a = Player(auth.UnboundPlayerId ?? "");
      if (a != accs[0]) throw new Fail(403);
      if (!string.IsNullOrEmpty(auth.DisplayName)) a.P.DisplayName = auth.DisplayName;
      if (network == "facebook" && string.IsNullOrEmpty(a.P.PlayerFacebookId)) a.P.Resource2 += 100; // the offer's gems, once
      if (network == "facebook") a.P.PlayerFacebookId = auth.FacebookNounce?.OuterUserId ?? auth.OuterPlayerId ?? "";
      else if (network == "google") googleIds.Add(auth.GoogleNounce?.OuterUserId ?? auth.OuterPlayerId ?? "");
      else if (network != "apple") throw new Fail(404);
      return AuthResult();
    }

    private static RankedCollectionListEntity CollectionRanks()
    {
      return new RankedCollectionListEntity
      {
        CollectionRanks = Enumerable.Range(1, 5).Select(r => new RankedCollectionEntity
        {
          RankLayer = new CollectionRankLayerEntity { RankId = r, RequiredPoints = 100 * (r - 1) },
          CharacterSpec = new CharacterEntity { Id = r, Health = 10 * r, Attack = r, Defence = r, Resource = 0, Rps = 0, MaxSkills = 5, InvalidSkills = new List<int>() },
          ComboSpec = Skill(ComboSkillId),
          BoxContentsSpec = new RankedBoxesListEntity { Boxes = Enumerable.Range(1, 6).Select(b => new RankedBoxEntity { CollectionRankId = r, BoxContents = Box(b) }).ToList() },
          Resource1EntitySpec = Gold(),
          ComboListSpec = Combos(),
        }).ToList()
      };
    }

    private static RankedLeaguesListEntity Leagues()
    {
      return new RankedLeaguesListEntity
      {
        LeagueRanks = Enumerable.Range(1, 6).Select(l => new RankedLeagueEntity
        {
          RankLayer = new LeagueRankLayerEntity { LeagueId = l, RequiredEloPoints = 100 * (l - 1) },
          AvailableAbilities = new AbilitiesListEntity { Abilities = new List<AbilityEntity> { Ability(1000 + AllTypes[l - 1], AllTypes[l - 1], 1, 0) }, NonExistentOpt = new List<AbilityEntity>(), ComboSpecs = Combos() },
        }).ToList()
      };
    }

    private static int TypeCost(int type) { return 50 * (type - 1); }

    /// <summary>The account's abilities (only a creature's active ones when a creature is given), the ones it lacks, and the combo.</summary>
    private static AbilitiesListEntity AbilitiesOf(Acc a, CreatureEntity creature)
    {
      var active = creature?.ActiveAbilities;
      return new AbilitiesListEntity
      {
        Abilities = a.Abilities.Where(x => active == null || active.Count == 0 || active.Contains(x.Id)).ToList(),
        NonExistentOpt = AllTypes.Where(t => a.Abilities.All(x => x.TypeId != t)).Select(t => Ability(1000 + t, t, 1, 0)).ToList(),
        ComboSpecs = Combos(),
      };
    }

    private static RewardsListEntity Rewards(Acc a)
    {
      // Current: the rewards the player has made progress on; Specs: the ones not begun.
      return new RewardsListEntity { Current = a.Rewards.Where(x => x.Current > 0).ToList(), Specs = a.Rewards.Where(x => x.Current == 0).Select(x => x.Spec).ToList() };
    }

    /// <summary>SelfIndex is the player's place in the list (first is 1), or -1 when the player is not in it.</summary>
    private PlayersListEntity Top(IEnumerable<Acc> from)
    {
      var list = from.Select(a => a.P).OrderByDescending(x => x.EloRank.CurrentPoints).ToList();
      int self = list.IndexOf(accs[0].P);
      return new PlayersListEntity { Players = list, IdsSeq = list.Select(x => x.Id).ToList(), SelfIndex = self < 0 ? -1 : self + 1 };
    }

    /// <summary>Contents of that box, added to the account: cards of its first abilities, gold and gems.</summary>
    private static PurchaseBoxContentsEntity Grant(Acc a, BoxDefEntity box)
    {
      var got = new List<BoxAbilityEntity>();
      foreach (var (rarity, count) in new[] { (1, box.R1Value.Min), (2, box.R2Value.Min) })
      {
        var ability = a.Abilities.FirstOrDefault(x => x.RarityId == rarity);
        if (ability == null || count == 0) continue;
        ability.StackSize += count;
        got.Add(new BoxAbilityEntity { Ability = ability, Count = count });
      }
      a.P.Resource1 += box.Resource1Value.Min;
      a.P.Resource2 += box.Resource2Value.Min;
      return new PurchaseBoxContentsEntity { Abilities = got, Resource1 = box.Resource1Value.Min, Resource2 = box.Resource2Value.Min };
    }

    /// <summary>Takes gold, gems and energy from the player, or answers 412 when one of them is short.</summary>
    private void Pay(int gold, int gems, int energy = 0)
    {
      var p = accs[0].P;
      if (p.Resource1 < gold || p.Resource2 < gems || p.Energy.CurrentEnergy < energy) throw new Fail(412);
      p.Resource1 -= gold;
      p.Resource2 -= gems;
      p.Energy.CurrentEnergy -= energy;
    }

    private static int Positive(int n) { return n > 0 ? n : throw new Fail(400); }
    private Acc Player(string playerId) { return accs.FirstOrDefault(a => a.P.PlayerId == playerId) ?? throw new Fail(404); }
    private static CreatureEntity Creature(Acc a, long id) { return a.Creatures.FirstOrDefault(x => x.Id == id) ?? throw new Fail(404); }
    private Mark Marker(string uuid) { return marks.FirstOrDefault(k => k.M.Uuid == uuid) ?? throw new Fail(404); }

    #endregion

    #region Battle

    private PassEntity Enqueue(Acc me, EnqueueEntity e)
    {
      var creature = Creature(me, e.CreatureId);
      bool isAi = string.IsNullOrEmpty(e.VillainPlayerId) && (e.Type == QueueType.Ai || e.TutorialAiStep > 0);
      var opp = !string.IsNullOrEmpty(e.VillainPlayerId) ? Player(e.VillainPlayerId) : isAi ? ai : accs[1];
      if (opp == me) throw new Fail(403);
      long n = seq++;
      var f = new Fight { Ai = isAi, Self = me.P.PlayerId + "#" + n, Opp = isAi ? "#ai-tag" : opp.P.PlayerId + "#" + n };
      f.Pass = new PassEntity
      {
        Result = QueueResultType.Fight, ArenaId = "arena-" + n, BattleTag = f.Self, LeagueRankId = me.P.EloRank.Current.LeagueId,
        Players = new Dictionary<string, QueuePlayerEntity>
        {
          [f.Self] = new QueuePlayerEntity { Player = me.P, Creature = creature, Abilities = AbilitiesOf(me, creature), IsAi = false },
          [f.Opp] = new QueuePlayerEntity { Player = opp.P, Creature = opp.Creatures[0], Abilities = AbilitiesOf(opp, opp.Creatures[0]), IsAi = isAi },
        },
        OptNodeId = 0, OptNodePort = BattlePort, OptResourceDelays = new List<int> { 3000, 3000, 3000 },
      };
      f.Chars = f.Pass.Players.ToDictionary(kv => kv.Key, kv => Sum(kv.Value.Creature.Spec.Root, kv.Value.Creature.Spec.Diff));
      fights[f.Pass.ArenaId] = f;
      return f.Pass;
    }

    private static CharacterEntity Sum(CharacterEntity a, CharacterEntity b)
    {
      return new CharacterEntity { Id = a.Id, Health = a.Health + b.Health, Resource = a.Resource + b.Resource, Attack = a.Attack + b.Attack, Defence = a.Defence + b.Defence, Rps = a.Rps + b.Rps, MaxSkills = a.MaxSkills, InvalidSkills = new List<int>() };
    }

    private void BattleLoop()
    {
      while (true)
      {
        TcpClient tc;
        try { tc = battle.AcceptTcpClient(); }
        catch (Exception) { return; }
        lock (gate) conns.Add(tc);
        new Thread(() => Serve(tc)) { IsBackground = true, Name = "GameServer fight" }.Start();
      }
    }

    /// <summary>HskEntity first, then one ActionEntity after another; both are bare Thrift structs on the stream.</summary>
    private void Serve(TcpClient tc)
    {
      try
      {
        var s = tc.GetStream();
        var proto = new TBinaryProtocol(new TStreamTransport(s, s));
        var hsk = new HskEntity();
        hsk.Read(proto);
        Fight f;
        lock (gate)
        {
          f = fights.TryGetValue(hsk.ArenaId ?? "", out var x) && x.Self == hsk.BattleTag ? x : null;
          if (f == null)
          {
            Write(s, new HskResultEntity { Error = new HskErrorEntity { Msg = "Unknown arena or battle tag." } });
            return;
          }
          f.Out = s;
          Write(s, new HskResultEntity());
        }
        while (true)
        {
          var a = new ActionEntity();
          a.Read(proto);
          lock (gate) Act(f, a);
        }
      }
      catch (Exception) { }
      finally
      {
        lock (gate) conns.Remove(tc);
        tc.Close();
      }
    }

    private void Act(Fight f, ActionEntity a)
    {
      actions.Add(a);
      if (f.Over) return;
      switch (a.SkillId)
      {
        case 0:
          if (f.EndsAt == 0)
          {
            f.EndsAt = Now() + BattleTime;
            f.Timer = new Timer(_ => { lock (gate) if (!f.Over) Final(f, null); }, null, BattleTime, Timeout.Infinite);
            f.Mana = new Timer(_ => { lock (gate) if (!f.Over) Refill(f); }, null, f.Pass.OptResourceDelays[1], f.Pass.OptResourceDelays[1]);
          }
          Send(f, new SnapshotEntity { Metadata = new SnapshotMetadataEntity { ReadyPacket = true }, UtcAt = Now() });
          Send(f, Full(f));
          break;
        case -1: Send(f, Full(f)); break;
        case -3: Final(f, f.Self); break;
        case -4:
          var puppet = f.Pass.Players[f.Opp].Abilities.Abilities.FirstOrDefault(x => x.TypeId == a.OptFlags)?.Spec.Current;
          if (f.Chars[f.Opp].Resource < (puppet?.ResourceCost ?? 0)) break;
          Send(f, new SnapshotEntity { Action = new ActionEntity { SkillId = a.OptFlags, UtcAt = Now() }, UtcAt = Now() });
          Cast(f, f.Opp, puppet);
          break;
        case -5: break;
        case -6: Cast(f, f.Self, f.Pass.Players[f.Self].Abilities.ComboSpecs.SpecValues.FirstOrDefault()?.Current); break;
        default:
          if (a.SkillId > 0) Cast(f, f.Self, f.Pass.Players[f.Self].Abilities.Abilities.FirstOrDefault(x => x.TypeId == a.SkillId)?.Spec.Current);
          break;
      }
    }

    private SnapshotEntity Full(Fight f)
    {
      int left = f.EndsAt == 0 ? BattleTime : (int)Math.Max(1, f.EndsAt - Now());
      return new SnapshotEntity { Characters = f.Chars.ToDictionary(kv => kv.Key, kv => Sum(kv.Value, new CharacterEntity())), TimeLeft = left, UtcAt = Now() };
    }

    /// <summary>Spends the skill's mana cost (refused when short), applies its effect values (Add raises, the other change type lowers) and sends them as a diff.</summary>
    private void Cast(Fight f, string caster, SkillEntity skill)
    {
      if (f.Chars[caster].Resource < (skill?.ResourceCost ?? 0)) return;
      var diff = f.Chars.Keys.ToDictionary(k => k, k => new CharacterEntity());
      foreach (var e in (skill?.Effects ?? new List<EffectEntity>()).Append(Effect("resource", true, -(skill?.ResourceCost ?? 0), -1)))
      {
        string tag = e.Target == EffectTarget.Self ? caster : caster == f.Self ? f.Opp : f.Self;
        int v = e.ChangeType == EffectChangeType.Add ? e.Value : -e.Value;
        Change(diff[tag], e.TargetParameter, v);
        Change(f.Chars[tag], e.TargetParameter, v);
      }
      Send(f, new SnapshotEntity { Characters = diff, Metadata = new SnapshotMetadataEntity { IsExplicitDiff = true }, UtcAt = Now() });
      if (f.Chars.Values.Any(x => x.Health <= 0)) Final(f, null);
    }

    /// <summary>Each character below its full mana gets one back every resource delay, sent as a diff.</summary>
    private void Refill(Fight f)
    {
      var diff = f.Chars.ToDictionary(kv => kv.Key, kv => new CharacterEntity { Resource = kv.Value.Resource < Sum(f.Pass.Players[kv.Key].Creature.Spec.Root, f.Pass.Players[kv.Key].Creature.Spec.Diff).Resource ? 1 : 0 });
      if (diff.Values.All(x => x.Resource == 0)) return;
      foreach (var kv in diff) f.Chars[kv.Key].Resource += kv.Value.Resource;
      Send(f, new SnapshotEntity { Characters = diff, Metadata = new SnapshotMetadataEntity { IsExplicitDiff = true }, UtcAt = Now() });
    }

    private static void Change(CharacterEntity c, string parameter, int v)
    {
      switch (parameter)
      {
        case "health": c.Health += v; break;
        case "resource": c.Resource += v; break;
        case "attack": c.Attack += v; break;
        case "defence": c.Defence += v; break;
        case "rps": case "speed": c.Rps += v; break;
      }
    }

    /// <summary>Ends the battle: a concede names its player, otherwise the higher health wins. The result is kept for GET /v1/encounter.</summary>
    private void Final(Fight f, string conceded)
    {
      f.Over = true;
      f.Timer?.Dispose();
      f.Mana?.Dispose();
      if (queued == f.Pass) queued = null;
      bool win = conceded == null ? f.Chars[f.Self].Health > f.Chars[f.Opp].Health : conceded != f.Self;
      Send(f, new SnapshotEntity { Metadata = new SnapshotMetadataEntity { FinalPacket = true, ConcedeBattleTag = conceded }, UtcAt = Now() });
      int points = win && !f.Ai ? 10 : 0;
      f.Encounter = new EncounterEntity { Result = new BattleResultEntity { ResultType = win ? BattleResultType.Victory : (BattleResultType)1, EloPointsDiff = points, CollectionPointsDiff = points } };
      if (points == 0) return;
      var me = accs[0];
      me.P.EloRank.CurrentPoints += points;
      me.P.CollectionRank.CurrentPoints += points;
      Climb(me.P);
      me.P.Resource1 += 50;
      me.Rewards.First().Current++;
    }

    private static void Send(Fight f, SnapshotEntity e)
    {
      try { if (f.Out != null) Write(f.Out, e); }
      catch (Exception) { }
    }

    #endregion

    private static void Write(Stream s, TBase e)
    {
      var bytes = Bytes(e);
      s.Write(bytes, 0, bytes.Length);
    }

    private static byte[] Bytes(TBase e)
    {
      var ms = new MemoryStream();
      e.Write(new TBinaryProtocol(new TStreamTransport(ms, ms)));
      return ms.ToArray();
    }

    private static T Parse<T>(byte[] b) where T : TBase, new()
    {
      var ms = new MemoryStream(b);
      var t = new T();
      t.Read(new TBinaryProtocol(new TStreamTransport(ms, ms)));
      return t;
    }

    private static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
  }
}
