// Stand-in for the HR portal web service: the leave actions (entitlements, apply, status, approval) and the calendar.
using System.Text.Json.Nodes;

namespace HrPortal;

partial class Portal
{
    int Year(Inp i) => int.TryParse(i["zyear"], out var y) && y > 1900 && y < 3000 ? y : DateTime.Today.Year;

    JsonObject Entitlements(Session s, Inp i)
    {
        var me = s.Staff; int year = Year(i);
        var res = new JsonObject();
        foreach (JsonObject t in D["leavetypes"].AsArray())
        {
            var code = Str(t["leavetypecode"]); var ent = Entitled(me, code);
            int g = (int?)t["gender"] ?? 0;
            if (ent == null || g != 0 && g != me.Gender) continue;
            double taken = Used(me, code, year, 3), pending = Used(me, code, year, 2);
            res[code] = new JsonObject
            {
                ["leavetypecode"] = code, ["leavetypedesc"] = Str(t["leavetypedesc"]), ["zyear"] = year.ToString(),
                ["entitlement"] = ent.Value, ["taken"] = taken, ["pending"] = pending, ["balance"] = ent.Value - taken,
                ["showbalance"] = (int?)t["showbalance"] ?? 0
            };
        }
        return Ok(res);
    }

    JsonObject ComposeLeave(Session s, Inp i) => Ok(new JsonObject
    {
        ["leavetypelist"] = Arr(D["leavetypes"].AsArray().Select(t => { var o = Clone(t); o["staffno"] = s.Staff.No; return (JsonNode)o; }))
    });

    static JsonObject Rejected(string msg) => Ok(new JsonObject { ["leave_no"] = 0, ["rejected"] = "1", ["errormsg"] = msg });

    JsonObject SubmitLeave(Session s, Inp i)
    {
        var me = s.Staff;
        var t = LType(i["leave_type"]);
        if (t == null || !Offered(t, me)) return Err("Leave type '" + i["leave_type"] + "' is not available to you.");
        if (i["app_staff_no"] != "" && !i["app_staff_no"].Equals(me.No, StringComparison.OrdinalIgnoreCase))
            return Err("You can only apply leave for yourself.");
        var code = Str(t["leavetypecode"]);
        var lv = new Leave { Staff = me.No, Type = code, Reason = i["reason"], Applied = DateTime.Now };
        if (i["half_day_leave1"] != "")
        {
            if (t["halfdayaccess"]?.GetValue<bool>() != true) return Rejected("Half day is not allowed for " + Str(t["leavetypedesc"]) + ".");
            var half = i["half_day_type1"].ToUpperInvariant();
            if (half != "AM" && half != "PM") return Rejected("Half day type must be AM or PM.");
            if (!ParseDate(i["half_day_leave1"], out var d)) return Err("Invalid half day date (dd/MM/yyyy expected).");
            lv.Start = lv.End = d; lv.Half = half; lv.Remark = i["remarkhalfday1"];
            if (!IsWorkday(d)) return Rejected("The selected date falls on a weekend or public holiday.");
            lv.Days = 0.5;
        }
        else
        {
            if (!ParseDate(i["start_date1"], out var a) || !ParseDate(i["end_date1"], out var b)) return Err("Invalid start or end date (dd/MM/yyyy expected).");
            if (b < a) return Rejected("Selected End Date must be same or more than selected Start Date.");
            if (a.Year != b.Year) return Rejected("A leave application must not span two years; please apply for each year separately.");
            lv.Start = a; lv.End = b; lv.Remark = i["remark1"];
            lv.Days = WorkDays(a, b);
            if (lv.Days == 0) return Rejected("The selected dates fall on weekends or public holidays.");
        }
        // mandatory fields of this leave type
        var miss = new List<string>();
        if ((int?)t["hidereason"] == 0 && (int?)t["reasoncompulsory"] > 0 && lv.Reason.Trim() == "") miss.Add("reason");
        if ((int?)t["issick"] > 0)
        {
            if (i["is_panel"] == "1")
            {
                var c = Row("clinics", "cliniccode", i["clinic_code"]);
                if (c == null) miss.Add("panel clinic"); else lv.Clinic = Str(c["clinicname"]);
            }
            else if (i["is_panel"] == "0")
            {
                if (i["clinic_other"].Trim() == "") miss.Add("clinic/hospital name");
                if (i["reason_clinic"].Trim() == "") miss.Add("reason for not consulting a panel clinic");
                lv.Clinic = i["clinic_other"];
            }
            else miss.Add("clinic/hospital type");
            var ill = Row("illnesses", "illnesscode", i["illness_code"]);
            if (ill == null && (int?)t["illnessmandatory"] > 0) miss.Add("type of illness");
            lv.Illness = Str(ill?["illdescription"]); lv.Chit = i["medicalchit_no"];
        }
        if ((int?)t["isbackuppersonmandatory"] > 0 && i["mybackupstaffno"] == "") miss.Add("backup staff");
        if ((int?)t["oworkmandatory"] > 0 && i["myoutstandingwork"].Trim() == "") miss.Add("outstanding work");
        if (miss.Count > 0) return Rejected("Please provide: " + string.Join(", ", miss) + ".");
        if (i["mybackupstaffno"] != "")
        {
            var bk = Find(i["mybackupstaffno"]);
            if (bk == null || bk == me || !bk.Active) return Rejected("The backup staff is not valid.");
            lv.Backup = bk.No; lv.BackupName = bk.Name;
        }
        lv.Work = i["myoutstandingwork"];
        // overlap with my pending or approved leave (an AM and a PM half day on one date do not overlap)
        var clash = Leaves.FirstOrDefault(l => l.Staff == me.No && (l.Status == 2 || l.Status == 3) && l.Start <= lv.End && lv.Start <= l.End
            && !(l.Half != "" && lv.Half != "" && l.Half != lv.Half));
        if (clash != null)
            return Rejected($"The dates overlap your {StatusName(clash.Status).ToLower()} leave application no. {clash.No} ({F(clash.Start)} - {F(clash.End)}).");
        if ((int?)t["checkbalance"] > 0)
        {
            double avail = (Entitled(me, code) ?? 0) - Used(me, code, lv.Start.Year, 3) - Used(me, code, lv.Start.Year, 2);
            if (lv.Days > avail) return Rejected($"Insufficient balance: {lv.Days} day(s) applied but only {avail} day(s) of {Str(t["leavetypedesc"])} available for {lv.Start.Year}.");
        }
        lv.No = Leaves.Count == 0 ? 1001 : Leaves.Max(l => l.No) + 1;
        lv.Approver = Find(me.Superior)?.No ?? "";
        if (lv.Approver == "") { lv.Status = 3; lv.Comment = "Approved automatically (no approver)"; lv.Decided = DateTime.Now; }
        else lv.Status = 2;
        Leaves.Add(lv);
        return Ok(new JsonObject { ["leave_no"] = lv.No, ["rejected"] = "0", ["errormsg"] = "" });
    }

    JsonObject Record(Leave l)
    {
        var t = LType(l.Type); bool half = l.Half != "";
        return new JsonObject
        {
            ["leaveno"] = l.No.ToString(), ["staffno"] = l.Staff, ["staffname"] = NameOf(l.Staff),
            ["leavetypecode"] = l.Type, ["leavetypedesc"] = Str(t?["leavetypedesc"]), ["description"] = Str(t?["description"]),
            ["startdate1"] = half ? "" : F(l.Start), ["enddate1"] = half ? "" : F(l.End),
            ["halfdayleave"] = half ? F(l.Start) : "", ["halfdaytype"] = l.Half, ["duration"] = l.Days,
            ["status"] = StatusName(l.Status), ["appstaffno"] = l.Approver, ["appstaffname"] = NameOf(l.Approver), ["appcomment"] = l.Comment,
            ["reason"] = l.Reason, ["remark"] = l.Remark, ["filename"] = l.File, ["contenttype"] = l.Ctype,
            ["applydate"] = F(l.Applied), ["appdate"] = l.Decided == default ? "" : F(l.Decided), ["zyear"] = l.Start.Year.ToString(),
            ["backupstaffno"] = l.Backup, ["backupstaffname"] = l.BackupName, ["outstandingwork"] = l.Work,
            ["clinicname"] = l.Clinic, ["illness"] = l.Illness, ["medicalchitno"] = l.Chit
        };
    }

    JsonObject ViewLeaveStatus(Session s, Inp i)
    {
        int year = Year(i); int.TryParse(i["status"], out var st);
        var res = new JsonObject(); int n = 0;
        foreach (var l in Leaves.Where(l => l.Staff == s.Staff.No && l.Start.Year == year && (st == 0 || l.Status == st)
                     && (i["leavetype"] == "" || l.Type == i["leavetype"])).OrderByDescending(l => l.Start))
            res[(n++).ToString()] = Record(l);
        return Ok(res);
    }

    JsonObject ListToApprove(Session s, Inp i)
    {
        var list = Leaves.Where(l => l.Approver == s.Staff.No && l.Status == 2).OrderBy(l => l.Start).Select(l =>
        {
            var o = Record(l);
            o["leavetype"] = o["leavetypedesc"].DeepClone();
            o["appstatus"] = 1;
            o["leave"] = new JsonObject { ["startdate1"] = F(l.Start), ["enddate1"] = F(l.End), ["halfdaytype1"] = l.Half };
            return (JsonNode)o;
        });
        return Ok(new JsonObject { ["leave_application"] = Arr(list) });
    }

    string CheckDecision(Staff me, string leaveNo, out Leave l)
    {
        l = int.TryParse((leaveNo ?? "").Trim(), out var no) ? Leaves.FirstOrDefault(x => x.No == no) : null;
        if (l == null) return "Leave application " + leaveNo + " not found.";
        if (l.Approver != me.No) return "You are not the approver of leave application " + l.No + ".";
        if (l.Status != 2) return "Leave application " + l.No + " is not pending (it is " + StatusName(l.Status) + ").";
        return null;
    }

    static void Conclude(Leave l, bool approve, string comment)
    {
        l.Status = approve ? 3 : 4; l.Comment = comment ?? ""; l.Decided = DateTime.Now;
    }

    JsonObject Decide(Session s, Inp i, bool approve)
    {
        var err = CheckDecision(s.Staff, i["leave_no"], out var l);
        if (err == null && i["app_staff_no"] != "" && !i["app_staff_no"].Equals(s.Staff.No, StringComparison.OrdinalIgnoreCase))
            err = "You are not the approver of leave application " + l.No + ".";
        if (err != null) return Err(err);
        Conclude(l, approve, i["comments"]);
        return Ok();
    }

    JsonObject BulkApprove(Session s, Inp i)
    {
        var items = i.O["leaveapplications"] as JsonArray;
        if (items == null || items.Count == 0) return Err("No leave application selected.");
        var ok = new List<Leave>(); var errs = new List<string>();
        foreach (var it in items)
        {
            var err = CheckDecision(s.Staff, Str(it?["leaveno"]), out var l);
            if (err != null) errs.Add(err); else if (!ok.Contains(l)) ok.Add(l);
        }
        if (errs.Count > 0) return Err("Nothing approved. " + string.Join(" ", errs));
        foreach (var l in ok) Conclude(l, true, "");
        return Ok();
    }

    /// <summary>The caller, their peers (same superior) and their direct reports.</summary>
    List<Staff> Team(Staff me) => Staff.Where(x => x == me || x.Superior == me.No || me.Superior != "" && x.Superior == me.Superior).ToList();

    JsonObject ViewCalendar(Session s, Inp i)
    {
        if (!int.TryParse(i["zmonth"], out var m) || m < 1 || m > 12) return Err("Invalid month.");
        var first = new DateTime(Year(i), m, 1); var last = first.AddMonths(1).AddDays(-1);
        var team = Team(s.Staff).Select(x => x.No).ToHashSet();
        var leaves = Leaves.Where(l => team.Contains(l.Staff) && (l.Status == 2 || l.Status == 3) && l.Start <= last && l.End >= first).Select(l => (JsonNode)new JsonObject
        {
            ["staffno"] = l.Staff, ["staffname"] = NameOf(l.Staff), ["startdate"] = F(l.Start), ["enddate"] = F(l.End),
            ["leavetype"] = l.Type, ["leavetypedesc"] = Str(LType(l.Type)?["leavetypedesc"]), ["status"] = l.Status == 3 ? 1 : 0,
            ["isfullday"] = l.Half == "" ? 1 : 0, ["halfday"] = l.Half
        });
        var trainings = D["trainings"].AsArray().Where(t => team.Contains(Str(t["staff"]))).Select(t =>
        {
            var (a, b) = Span((int)t["offset"], (int)t["days"]);
            return (a, b, t);
        }).Where(x => x.a <= last && x.b >= first).Select(x => (JsonNode)new JsonObject
        {
            ["staffno"] = Str(x.t["staff"]), ["staffname"] = NameOf(Str(x.t["staff"])), ["startdate"] = F(x.a), ["enddate"] = F(x.b),
            ["trainingcode"] = Str(x.t["code"]), ["trainingdesc"] = Str(x.t["desc"]), ["status"] = (int)x.t["status"]
        });
        var hols = Holidays(first.Year).Where(h => h.Key.Month == m).OrderBy(h => h.Key).Select(h => (JsonNode)new JsonObject
        {
            ["holidaydate"] = F(h.Key), ["holidaydescription"] = h.Value, ["publicholidaydesc"] = h.Value, ["holidaytype"] = 2, ["holidayprofilecode"] = "HP01"
        });
        return Ok(new JsonObject { ["leavelist"] = Arr(leaves), ["traininglist"] = Arr(trainings), ["publicholidaylist"] = Arr(hols) });
    }
}
