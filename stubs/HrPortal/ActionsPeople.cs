// Stand-in for the HR portal web service: session, profile, directory, dashboard, announcement, medical, appraisal and next-of-kin actions.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace HrPortal;

partial class Portal
{
    // ---- session ----
    JsonObject Login(Session _, Inp i)
    {
        string pw;
        try
        {   // Base64(IV + AES-CBC-PKCS7), key = SHA-256(UTF-8 key setting), every '=' sent as "%3D"
            var raw = Convert.FromBase64String(i["password"].Replace("%3D", "=").Replace("%3d", "=").Replace(' ', '+'));
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Cfg["PasswordKey"] ?? ""));
            pw = Encoding.UTF8.GetString(aes.DecryptCbc(raw.AsSpan(16), raw.AsSpan(0, 16)));
        }
        catch { return Err("Invalid username or password"); }
        var st = Staff.FirstOrDefault(x => x.Active && x.User.Equals(i["username"].Trim(), StringComparison.OrdinalIgnoreCase));
        if (st == null || st.Pass != pw) return Err("Invalid username or password");
        var tok = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
        Sessions[tok] = new Session { Token = tok, Staff = st, Last = DateTime.UtcNow };
        return Ok(new JsonObject { ["token"] = tok, ["staffno"] = st.No, ["staffname"] = st.Name, ["gender"] = st.Gender, ["stafftype"] = st.Type });
    }

    JsonObject Logout(Session s, Inp i) { Sessions.Remove(s.Token); return Ok(); }

    JsonObject MobileVersion(Session _, Inp i)
    {
        string v = i["version"].Trim(), latest = Cfg["LatestVersion:" + i["platform"].Trim()];
        if (string.IsNullOrEmpty(latest) || v == "" || CompareVersions(v, latest) >= 0) return Ok();
        return Err($"Version {v} is out of date; version {latest} is available.");
    }

    static int CompareVersions(string a, string b)
    {
        var x = a.Split('.'); var y = b.Split('.');
        for (int k = 0; k < Math.Max(x.Length, y.Length); k++)
        {
            int p = k < x.Length && int.TryParse(x[k], out var xp) ? xp : 0, q = k < y.Length && int.TryParse(y[k], out var yq) ? yq : 0;
            if (p != q) return p.CompareTo(q);
        }
        return 0;
    }

    // ---- profile and directory ----
    JsonObject ViewProfile(Session s, Inp i) => Ok(new JsonObject { ["object"] = Clone(s.Staff.P) });

    static readonly Regex Phone = new(@"^\+?[0-9][0-9 \-]{5,18}[0-9]$"), Email = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$"), Postcode = new(@"^[0-9]{5}$");

    JsonObject UpdateProfile(Session s, Inp i)
    {
        string Clean(string k) { var v = i.Get(k)?.Trim(); return v == "-" ? "" : v; } // "-" is how the app shows an empty field
        var errs = new List<string>();
        foreach (var (k, label) in new[] { ("handphone", "Handphone"), ("homephone", "Home phone"), ("officephone", "Office phone") })
            if (!string.IsNullOrEmpty(Clean(k)) && !Phone.IsMatch(Clean(k))) errs.Add(label + " number is not valid.");
        if (!string.IsNullOrEmpty(Clean("email")) && !Email.IsMatch(Clean("email"))) errs.Add("Email address is not valid.");
        if (!string.IsNullOrEmpty(Clean("postcode")) && !Postcode.IsMatch(Clean("postcode"))) errs.Add("Postcode must be 5 digits.");
        var state = Clean("state");
        if (!string.IsNullOrEmpty(state) && Row("states", "statecode", state) == null) errs.Add("State code '" + state + "' does not exist.");
        var country = Clean("country");
        if (!string.IsNullOrEmpty(country) && D["countries"][country] == null) errs.Add("Country code '" + country + "' does not exist.");
        if (errs.Count > 0) return Err(string.Join(" ", errs));
        var p = s.Staff.P;
        foreach (var k in "address1 address2 address3 handphone homephone officephone email postcode city height weight maritalstatus religion race bloodtype salutationcode maddress1 maddress2 maddress3 mpostcode mcity mstate mcountry mhomephone".Split(' '))
            if (Clean(k) != null) p[k] = Clean(k);
        if (!string.IsNullOrEmpty(state)) p["statecode"] = state;
        if (!string.IsNullOrEmpty(country)) p["countrycode"] = country;
        Derive(p);
        return Ok();
    }

    JsonObject OlevelListing(Session s, Inp i) => Ok(new JsonObject
    {
        ["olevellist"] = Arr(D["olevels"].AsArray().Select(o => (JsonNode)new JsonObject { ["olevelcode"] = Str(o["olevelcode"]), ["olevelname"] = Str(o["olevelname"]) }))
    });

    IEnumerable<Staff> Search(string q, string unit, Staff exclude)
    {
        q = (q ?? "").Trim();
        bool all = q == "" || q == "_";
        return Staff.Where(x => x.Active && (all || x.No.Contains(q, StringComparison.OrdinalIgnoreCase) || x.Name.Contains(q, StringComparison.OrdinalIgnoreCase))
            && (unit == "" || x.Units.Contains(unit, StringComparer.OrdinalIgnoreCase)) && x != exclude).OrderBy(x => x.Name);
    }

    JsonObject SearchOlevel(Session s, Inp i)
    {
        var list = Search(i["sch"], i["olevelcode"].Trim(), i["ignorecurrentstaff"] is "" or "0" ? null : s.Staff).ToList();
        int size = Math.Max(1, Cfg.GetValue("StaffPageSize", 10)), pages = (list.Count + size - 1) / size;
        int page = int.TryParse(i["pageno"], out var pg) && pg > 0 ? pg : 1;
        return Ok(new JsonObject
        {
            ["stafflist"] = Arr(list.Skip((page - 1) * size).Take(size).Select(x => (JsonNode)Clone(x.P))), ["totalpage"] = pages
        });
    }

    JsonObject SearchProfile(Session s, Inp i) => Ok(new JsonObject { ["stafflist"] = Arr(Search(i["sch"], "", null).Select(x => (JsonNode)Clone(x.P))) });

    // ---- dashboard ----
    static JsonArray Months(Func<int, int> f) => Arr(Enumerable.Range(1, 12).Select(m => (JsonNode)f(m)));
    static JsonObject Section(int id, string title, JsonArray curr, JsonArray prev, params (string, int)[] subs) => new()
    {
        ["id"] = id, ["title"] = title, ["curr_year"] = curr ?? Months(_ => 0), ["prev_year"] = prev ?? Months(_ => 0),
        ["sublist"] = Arr(subs.Select(x => (JsonNode)new JsonObject { ["subtitle"] = x.Item1, ["count"] = x.Item2, ["url"] = "", ["data"] = null }))
    };

    /// <summary>Headcount at each month end of a year among the staff under me (the whole company when nobody reports to me); future months 0.</summary>
    JsonArray HeadcountYear(Staff me, int year)
    {
        var team = AllUnder(me).Where(x => x.Active).ToList(); if (team.Count == 0) team = Staff.Where(x => x.Active).ToList();
        return Months(m =>
        {
            var end = new DateTime(year, m, 1).AddMonths(1).AddDays(-1);
            return end > DateTime.Today.AddMonths(1) ? 0 : team.Count(x => Today.AddDays(-x.Joined) <= end);
        });
    }

    bool Valid(JsonNode a) => ParseDate(Str(a["start"]), out var f) && ParseDate(Str(a["valid"]), out var t) && f <= DateTime.Today && DateTime.Today <= t;
    static bool HasRead(JsonNode a, Staff me) => a["readby"]?.AsArray().Any(x => Str(x) == me.No) == true;

    JsonObject MainDashboard(Session s, Inp i)
    {
        var me = s.Staff; var today = DateTime.Today; var reports = Reports(me).Where(x => x.Active).Select(x => x.No).ToHashSet();
        int onLeave = Leaves.Where(l => l.Status == 3 && reports.Contains(l.Staff) && l.Start <= today && l.End >= today).Select(l => l.Staff).Distinct().Count();
        int unread = D["announcements"].AsArray().Count(a => Valid(a) && !HasRead(a, me));
        return Ok(new JsonObject
        {
            ["dashboard"] = new JsonArray(
                Section(1, "My Pending Application", null, null, ("Leave Applications", Leaves.Count(l => l.Staff == me.No && l.Status == 2))),
                Section(2, "Applications Pending My Approval / Verification", null, null, ("Leave Applications ", Leaves.Count(l => l.Approver == me.No && l.Status == 2))),
                Section(3, "Workforce", HeadcountYear(me, today.Year), HeadcountYear(me, today.Year - 1), ("Headcount", reports.Count), ("Staff On Leave Today", onLeave)),
                Section(4, "Communications", null, null, ("Unread Announcements", unread)))
        });
    }

    JsonObject Headcount(Session s, Inp i) => Ok(new JsonObject
    {
        ["0"] = Section(1, "Headcount", HeadcountYear(s.Staff, DateTime.Today.Year), HeadcountYear(s.Staff, DateTime.Today.Year - 1))
    });

    // ---- announcements ----
    JsonObject ViewAnnouncements(Session s, Inp i)
    {
        var res = new JsonObject(); int n = 0;
        foreach (var a in D["announcements"].AsArray().Where(Valid)
                     .OrderByDescending(a => { ParseDate(Str(a["start"]), out var d); return d; }).ThenByDescending(a => (int)a["ann_no"]))
            res[(n++).ToString()] = new JsonObject
            {
                ["ann_no"] = (int)a["ann_no"], ["ann_title"] = Str(a["ann_title"]), ["ann_desc"] = Str(a["ann_desc"]), ["ann_typedesc"] = Str(a["ann_typedesc"]),
                ["ann_startdate"] = Str(a["start"]), ["ann_validdate"] = Str(a["valid"]), ["ann_filename"] = Str(a["ann_filename"]),
                ["ann_contenttype"] = Str(a["ann_contenttype"]), ["ann_hasread"] = HasRead(a, s.Staff) ? 1 : 0
            };
        return Ok(res);
    }

    JsonObject SaveAsRead(Session s, Inp i)
    {
        var a = D["announcements"].AsArray().FirstOrDefault(x => Str(x["ann_no"]) == i["ann_no"].Trim());
        if (a == null) return Err("Announcement " + i["ann_no"] + " not found.");
        if (!HasRead(a, s.Staff)) { a["readby"] ??= new JsonArray(); a["readby"].AsArray().Add(s.Staff.No); }
        return Ok();
    }

    // ---- medical ----
    JsonObject MedicalBalance(Session s, Inp i) => Ok(new JsonObject
    {
        ["medicalbalance"] = Arr(D["medicaltypes"].AsArray().Select(t =>
        {
            double ent = (double)t["entitlement"];
            double spent = D["medicalclaims"].AsArray().Where(c => Str(c["staff"]) == s.Staff.No && Str(c["code"]) == Str(t["code"])).Sum(c => (double)c["amount"]);
            return (JsonNode)new JsonObject
            {
                ["medicaltypecode"] = Str(t["code"]), ["medicaltypedesc"] = Str(t["desc"]), ["zyear"] = DateTime.Today.Year.ToString(),
                ["coverfor"] = Str(t["coverfor"]), ["entitlement"] = Money(ent), ["spent"] = Money(spent), ["balance"] = Money(ent - spent)
            };
        }))
    });

    JsonObject FindClinic(Session s, Inp i)
    {
        string loc = i["location"].Trim(), kw = i["clinicname"].Trim(), st = i["status"].Trim();
        int.TryParse(i["clinictype"], out var type);
        bool Has(JsonNode c, string q, params string[] keys) => q == "" || keys.Any(k => Str(c[k]).Contains(q, StringComparison.OrdinalIgnoreCase));
        var list = D["clinics"].AsArray().Where(c => (type <= 0 || (int)c["clinictype"] == type)
                && (st == "2" || ((int)c["active"] == 1) == (st != "0"))
                && Has(c, kw, "clinicname", "cliniccode") && Has(c, loc, "address", "postcode", "city", "state"))
            .OrderBy(c => Str(c["clinicname"])).Select(c =>
            {
                var o = new JsonObject();
                foreach (var k in "clinicid cliniccode clinicname address postcode city state clinicphone".Split(' ')) o[k] = Str(c[k]);
                o["country"] = "MALAYSIA";
                return o;
            }).ToList();
        if (i["pageno"] == "")
        {   // QuickSearchPanelClinics sends no pageno and reads every value of results as one clinic
            var all = new JsonObject();
            for (int k = 0; k < list.Count; k++) all[k.ToString()] = list[k];
            return Ok(all);
        }
        int size = Math.Max(1, Cfg.GetValue("ClinicPageSize", 10)), page = int.TryParse(i["pageno"], out var pg) && pg > 0 ? pg : 1;
        return Ok(new JsonObject { ["cliniclist"] = Arr(list.Skip((page - 1) * size).Take(size)), ["totalpage"] = (list.Count + size - 1) / size });
    }

    // ---- appraisal ----
    JsonObject ViewAppraisal(Session s, Inp i)
    {
        var who = i["viewtype"] switch { "1" => new List<Staff> { s.Staff }, "2" => Reports(s.Staff).ToList(), _ => null };
        if (who == null) return Err("Invalid view type.");
        return Ok(new JsonObject
        {
            ["historylist"] = Arr(who.Select(x => (JsonNode)new JsonObject
            {
                ["staffno"] = x.No, ["staffname"] = x.Name,
                ["appraisallist"] = Arr((D["appraisals"][x.No]?.AsArray() ?? new JsonArray()).Select(a =>
                {
                    int y = DateTime.Today.Year - (int)a["ago"];
                    return (JsonNode)new JsonObject
                    {
                        ["year"] = y,
                        ["scorelist"] = new JsonArray(new JsonObject { ["year"] = y.ToString(), ["score"] = Str(a["score"]), ["rating"] = Str(a["rating"]) })
                    };
                }))
            }))
        });
    }

    // ---- next of kin ----
    static readonly string[] NokStrings = ("nokname icnew icold nokdob relationship marriedcode disabilityDesc lastSchoolingdate filename contenttype " +
        "nokaddress nokaddress2 nokaddress3 nokpostcode nokcity nokstate nokcountry nokstatedesc nokcountrydesc nokphone nokphone2 nokhandphone " +
        "nokhandphone2 nokofficephone nokofficedirectline nokemployer positiontitle passportno incometaxno preferredname").Split(' ');

    JsonArray MyNoks(Staff me) => D["nok"][me.No]?.AsArray() ?? new JsonArray();
    public HashSet<string> MyNokFiles(Staff me) =>
        MyNoks(me).Select(n => Str(n["filename"])).Concat(Wfs.Where(w => w.Staff == me.No).Select(w => Str(w.Data["filename"]))).Where(f => f != "").ToHashSet();

    /// <summary>A CNextOfKin answer: stored fields plus the descriptions derived from the codes.</summary>
    JsonObject NokOut(JsonNode n, int wfid, int wfstatus)
    {
        var o = Clone(n);
        foreach (var f in NokStrings) o[f] = Str(o[f]);
        foreach (var f in "nonok noksex childdisable tertiaryeducation".Split(' ')) o[f] = (int?)o[f] ?? 0;
        int sex = (int)o["noksex"];
        o["noksexdesc"] = sex == 1 ? "Male" : sex == 2 ? "Female" : ""; o["noksexshortdesc"] = sex == 1 ? "M" : sex == 2 ? "F" : "";
        o["relationshipdesc"] = Str(Row("relationships", "relationshipcode", Str(o["relationship"]))?["relationship"]);
        var marital = Str(Row("maritalstatuses", "marriedcode", Str(o["marriedcode"]))?["description"]);
        o["marriedcodedesc"] = marital; o["nokmaritalstatus"] = marital;
        o["wfid"] = wfid; o["wfstatus"] = wfstatus;
        return o;
    }

    JsonObject ViewNok(Session s, Inp i)
    {
        var me = s.Staff; var list = new JsonArray();
        foreach (var n in MyNoks(me))
        {
            var wf = Wfs.FirstOrDefault(w => w.Staff == me.No && w.NokNo == (int)n["nonok"]);
            list.Add(wf != null ? NokOut(wf.Data, wf.Id, 1) : NokOut(n, 0, 0));
        }
        foreach (var wf in Wfs.Where(w => w.Staff == me.No && w.NokNo == 0)) list.Add(NokOut(wf.Data, wf.Id, 1));
        return Ok(new JsonObject { ["nextofkinlist"] = list });
    }

    static JsonObject NokReply(int wfid, string reply, string msg) => Ok(new JsonObject { ["wfid"] = wfid, ["reply"] = reply, ["errormsg"] = msg });

    /// <summary>personnel.create_nok / update_nok: validate, then hold the record as a change waiting for HR (wfstatus 1).</summary>
    JsonObject SaveNok(Session s, Inp i, bool update)
    {
        var me = s.Staff; JsonNode master = null; int nokno = 0;
        if (update)
        {
            int.TryParse(i["nokno"], out nokno);
            master = MyNoks(me).FirstOrDefault(n => (int)n["nonok"] == nokno);
            if (master == null) return NokReply(0, "-1", "Next of kin " + i["nokno"] + " not found.");
        }
        var errs = new List<string>();
        string name = i["name"].Trim(), ic = Regex.Replace(i["icno"], @"[\s\-]", "");
        if (name == "") errs.Add("Name is required.");
        bool dobOk = ParseDate(i["dob"], out var dob) && dob <= DateTime.Today;
        if (!dobOk) errs.Add("Date of birth is not valid.");
        if (!Regex.IsMatch(ic, @"^[0-9]{12}$")) errs.Add("IC No. must be 12 digits.");
        else if (dobOk && ic[..6] != dob.ToString("yyMMdd", CultureInfo.InvariantCulture)) errs.Add("IC No. does not match the date of birth.");
        var rel = Row("relationships", "relationshipcode", i["relationshipcode"]);
        if (rel == null) errs.Add("Relationship is required.");
        if (i["gender"] != "1" && i["gender"] != "2") errs.Add("Gender is required.");
        if (Row("maritalstatuses", "marriedcode", i["maritalstatuscode"]) == null) errs.Add("Marital status is required.");
        bool child = Str(rel?["relationshipType"]) == "CHILDREN";
        int disabled = child && i["childdisablecode"] == "1" ? 1 : 0, tertiary = child && int.TryParse(i["tertiaryeducode"], out var te) && (te == 1 || te == 2) ? te : 0;
        if (disabled == 1 && i["disabilitydesc"].Trim() == "") errs.Add("Disability description is required.");
        string school = "";
        if (child && i["tertiaryedudate"].Trim() != "")
        {
            if (ParseDate(i["tertiaryedudate"], out var sd)) school = sd.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            else errs.Add("Last schooling date is not valid.");
        }
        if (errs.Count > 0) return NokReply(0, "-1", string.Join(" ", errs));
        bool dup = MyNoks(me).Any(n => (int)n["nonok"] != nokno && Str(n["icnew"]) == ic)
            || Wfs.Any(w => w.Staff == me.No && !(update && w.NokNo == nokno) && Str(w.Data["icnew"]) == ic);
        if (dup) return NokReply(0, "-1", "IC already exists");
        var rec = master != null ? Clone(master) : new JsonObject();
        rec["nonok"] = nokno; rec["nokname"] = name.ToUpperInvariant(); rec["icnew"] = ic; rec["nokdob"] = dob.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        rec["noksex"] = int.Parse(i["gender"]); rec["relationship"] = Str(rel["relationshipcode"]); rec["marriedcode"] = i["maritalstatuscode"];
        rec["childdisable"] = disabled; rec["disabilityDesc"] = disabled == 1 ? i["disabilitydesc"].Trim() : "";
        rec["tertiaryeducation"] = tertiary; rec["lastSchoolingdate"] = school;
        rec["filename"] = ""; rec["contenttype"] = "";
        var wf = update ? Wfs.FirstOrDefault(w => w.Staff == me.No && w.NokNo == nokno) : null;
        if (wf == null) Wfs.Add(wf = new Wf { Id = NextWf++, Staff = me.No, NokNo = nokno });
        wf.Data = rec;
        return NokReply(wf.Id, "0", "");
    }
}
