// Stand-in for the HR portal web service: the in-memory data (loaded fresh from data.json) and the rules computed from it.
using System.Globalization;
using System.Text.Json.Nodes;

namespace HrPortal;

class Staff
{
    public string No, User, Pass, Superior;
    public int Gender, Type, Joined; // Joined = days before the server started
    public bool Active = true;        // a resigned staff member can neither log in nor be found
    public string[] Units;
    public JsonObject P; // the complete CProfile, every field a non-null string (gender an int)
    public string Name => (string)P["staffname"];
}

class Leave
{
    public int No, Status; // 1 Draft, 2 Pending, 3 Approved, 4 Rejected, 5 Cancelled
    public string Staff, Type, Half = "", Reason = "", Remark = "", Approver = "", Comment = "", File = "", Ctype = "";
    public string Backup = "", BackupName = "", Work = "", Clinic = "", Illness = "", Chit = "";
    public DateTime Start, End, Applied, Decided;
    public double Days;
}

class Wf { public int Id, NokNo; public string Staff; public JsonObject Data; } // a NOK change waiting for HR

class Session { public string Token; public Staff Staff; public DateTime Last; }

class Inp
{
    public JsonObject O;
    public Inp(JsonNode n)
    {
        if (n is JsonValue v && v.TryGetValue<string>(out var text)) try { n = JsonNode.Parse(text); } catch { } // input sent as JSON text
        O = n as JsonObject ?? new JsonObject();
    }
    public string this[string k] => Portal.Str(O[k]);
    public string Get(string k) => O[k] == null ? null : Portal.Str(O[k]); // null when absent or null
}

partial class Portal
{
    public readonly object Gate = new();
    public IConfiguration Cfg;
    public string Root;
    public JsonObject D;
    public List<Staff> Staff = new();
    public List<Leave> Leaves = new();
    public List<Wf> Wfs = new();
    public Dictionary<string, Session> Sessions = new();
    public Dictionary<string, (byte[] Bytes, string Type)> Uploads = new();
    public int NextWf = 501;
    public DateTime Today = DateTime.Today;
    public const string Fmt = "dd/MM/yyyy";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly string[] StatusNames = { "", "Draft", "Pending", "Approved", "Rejected", "Cancelled" };
    static readonly string[] ProfileFields = ("staffno staffname genderdesc photourl homephone handphone officephone officeno extno email " +
        "address1 address2 address3 postcode city statecode statedesc countrycode countrydesc icnew icold job position locationdesc " +
        "height weight maritalstatus religion race bloodtype salutationcode maddress1 maddress2 maddress3 mpostcode mcity mstate mcountry mhomephone").Split(' ');

    public Portal(IConfiguration cfg, string root)
    {
        Cfg = cfg; Root = root;
        D = JsonNode.Parse(File.ReadAllText(Path.Combine(root, cfg["DataFile"] ?? "data.json"))).AsObject();
        foreach (JsonObject s in D["staff"].AsArray())
        {
            var st = new Staff
            {
                No = Str(s["no"]), User = Str(s["user"]), Pass = Str(s["pass"]), Superior = Str(s["superior"]),
                Gender = (int)s["gender"], Type = (int)s["type"], Joined = (int?)s["joined"] ?? 365,
                Units = s["units"].AsArray().Select(x => Str(x)).ToArray(), P = new JsonObject(), Active = (bool?)s["active"] ?? true
            };
            foreach (var f in ProfileFields) st.P[f] = "";
            foreach (var kv in D["profiledefaults"].AsObject()) st.P[kv.Key] = Str(kv.Value);
            foreach (var kv in s["p"].AsObject()) st.P[kv.Key] = Str(kv.Value);
            st.P["staffno"] = st.No; st.P["staffname"] = Str(s["name"]); st.P["gender"] = st.Gender;
            st.P["genderdesc"] = st.Gender == 1 ? "Male" : "Female";
            if (Str(st.P["email"]) == "") st.P["email"] = st.User + "@ixromex.example";
            for (int i = 1; i <= 7; i++)
            {
                var name = i <= st.Units.Length ? UnitName(st.Units[i - 1]) : "";
                st.P["olevel" + i] = name; st.P["olevel" + i + "name"] = name;
            }
            Derive(st.P);
            Staff.Add(st);
        }
        int no = 1001;
        foreach (JsonObject l in D["leaves"].AsArray())
        {
            var (start, end) = Span((int)l["offset"], (int)l["days"]);
            var lv = new Leave
            {
                No = no++, Staff = Str(l["staff"]), Type = Str(l["type"]), Status = (int)l["status"], Half = Str(l["half"]),
                Reason = Str(l["reason"]), Remark = Str(l["remark"]), Comment = Str(l["comment"]), File = Str(l["file"]), Ctype = Str(l["ctype"]),
                Start = start, End = Str(l["half"]) != "" ? start : end, Applied = start.AddDays(-10) < Today ? start.AddDays(-10) : Today
            };
            lv.Approver = Find(lv.Staff)?.Superior ?? "";
            lv.Days = lv.Half != "" ? 0.5 : WorkDays(lv.Start, lv.End);
            if (lv.Status > 2) lv.Decided = lv.Applied;
            Leaves.Add(lv);
        }
    }

    // ---- small helpers ----
    public static string Str(JsonNode n) => n == null ? "" : n is JsonValue v && v.TryGetValue<string>(out var s) ? s : n.ToJsonString();
    public static JsonObject Ok(JsonNode results = null)
    {
        var o = new JsonObject { ["status"] = "success" };
        if (results != null) o["results"] = results;
        return o;
    }
    public static JsonObject Err(string msg) => new() { ["status"] = "error", ["error_msg"] = msg };
    public static JsonArray Arr(IEnumerable<JsonNode> items) => new(items.ToArray());
    public static string F(DateTime d) => d.ToString(Fmt, Inv);
    public static bool ParseDate(string s, out DateTime d) => DateTime.TryParseExact((s ?? "").Trim(), Fmt, Inv, DateTimeStyles.None, out d);
    public static JsonObject Clone(JsonNode n) => (JsonObject)n.DeepClone();
    public static string Money(double v) => v.ToString("0.00", Inv);

    public Staff Find(string no) => Staff.FirstOrDefault(s => s.No.Equals(no ?? "", StringComparison.OrdinalIgnoreCase));
    public string NameOf(string no) => Find(no)?.Name ?? "";
    public string UnitName(string code) => Str(D["olevels"].AsArray().FirstOrDefault(o => Str(o["olevelcode"]) == code)?["olevelname"]);
    public JsonObject Row(string list, string key, string val) => D[list].AsArray().OfType<JsonObject>().FirstOrDefault(o => Str(o[key]) == val);
    public JsonObject LType(string code) => Row("leavetypes", "leavetypecode", code);
    public static string StatusName(int s) => s >= 1 && s <= 5 ? StatusNames[s] : "";
    public IEnumerable<Staff> Reports(Staff me) => Staff.Where(s => s.Superior == me.No);
    public List<Staff> AllUnder(Staff me)
    {
        var res = new List<Staff>();
        foreach (var r in Reports(me)) { res.Add(r); res.AddRange(AllUnder(r)); }
        return res;
    }

    /// <summary>State and country names follow their codes.</summary>
    void Derive(JsonObject p)
    {
        p["statedesc"] = Str(Row("states", "statecode", Str(p["statecode"]))?["state"]);
        p["countrydesc"] = Str(D["countries"][Str(p["countrycode"])]);
    }

    // ---- calendar ----
    readonly Dictionary<int, Dictionary<DateTime, string>> holidays = new();
    public Dictionary<DateTime, string> Holidays(int year)
    {
        if (holidays.TryGetValue(year, out var h)) return h;
        h = new Dictionary<DateTime, string>();
        foreach (var e in D["holidays"].AsArray())
        {
            var s = Str(e["date"]);
            if (s.Length == 5) s += "/" + year;
            if (ParseDate(s, out var d) && d.Year == year) h[d] = Str(e["desc"]);
        }
        return holidays[year] = h;
    }
    public bool IsWorkday(DateTime d) => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday && !Holidays(d.Year).ContainsKey(d.Date);
    public int WorkDays(DateTime a, DateTime b)
    {
        int n = 0;
        for (var d = a.Date; d <= b.Date; d = d.AddDays(1)) if (IsWorkday(d)) n++;
        return n;
    }
    /// <summary>A seed span: starts on the first working day on/after today+offset and covers `days` working days.</summary>
    public (DateTime, DateTime) Span(int offset, int days)
    {
        var (a, b) = SpanFrom(offset, days);
        return a.Year == Today.Year && b.Year == Today.Year ? (a, b) : SpanFrom(-offset, days); // keep seeds in the current year
    }
    (DateTime, DateTime) SpanFrom(int offset, int days)
    {
        var s = Today.AddDays(offset);
        while (!IsWorkday(s)) s = s.AddDays(1);
        var e = s;
        for (int i = 1; i < days; i++) { e = e.AddDays(1); while (!IsWorkday(e)) e = e.AddDays(1); }
        return (s, e);
    }

    // ---- leave balances ----
    public double? Entitled(Staff st, string type)
    {
        var ent = D["entitlements"];
        var n = ent[st.No]?[type] ?? ent["default"]?[type];
        return n == null ? null : (double)n;
    }
    public double Used(Staff st, string type, int year, int status) =>
        Leaves.Where(l => l.Staff == st.No && l.Type == type && l.Status == status && l.Start.Year == year).Sum(l => l.Days);
    public bool Offered(JsonObject t, Staff st)
    {
        int g = (int?)t["gender"] ?? 0;
        var types = t["stafftypelist"]?.AsArray().Select(x => Str(x)).ToList() ?? new List<string>();
        return (int?)t["accesscontrol"] == 0 && (g == 0 || g == st.Gender) && (types.Count == 0 || types.Contains(st.Type.ToString()));
    }

    // ---- files: uploads held in memory first, then the shipped files/ folder ----
    public (byte[] Bytes, string Type)? GetFile(string rel)
    {
        rel = rel.Replace('\\', '/').TrimStart('/');
        if (rel.Split('/').Any(p => p == ".." || p == "")) return null;
        if (Uploads.TryGetValue(rel, out var u)) return u;
        var path = Path.Combine(Root, "files", rel);
        return File.Exists(path) ? (File.ReadAllBytes(path), TypeOf(path)) : null;
    }
    public static string TypeOf(string name) => Path.GetExtension(name ?? "").ToLowerInvariant() switch
    {
        ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".gif" => "image/gif", ".bmp" => "image/bmp",
        ".webp" => "image/webp", ".heic" => "image/heic", ".pdf" => "application/pdf", _ => null
    };
    public static string SafeName(string name) =>
        new string(Path.GetFileName(name ?? "file").Select(c => char.IsAsciiLetterOrDigit(c) || c == '.' || c == '-' || c == '_' ? c : '_').ToArray());
}
