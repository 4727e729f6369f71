// Stand-in for the HR portal web service: the host, the /hrms/ endpoints, the request signature check and the file answers.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using HrPortal;

/// <summary>Builds the HR portal stand-in (routes registered, data loaded fresh from data.json) without running it.</summary>
public static class HrPortalServer
{
    public static WebApplication Create(string[] args)
    {
        var b = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        b.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = b.Build();
        var portal = new Portal(app.Configuration, b.Environment.ContentRootPath);
        app.MapPost("/hrms/webservice_json", portal.JsonEndpoint);
        app.MapMethods("/hrms/webservice_json_attachment", new[] { "GET", "POST" }, portal.AttachmentEndpoint);
        app.MapPost("/hrms/webservice_json_photo_attachment", portal.PhotoEndpoint);
        app.MapGet("/hrms/{**path}", (HttpContext ctx, string path) => portal.PlainFile(ctx, path));
        return app;
    }
}

namespace HrPortal
{
    partial class Portal
    {
        static readonly JsonSerializerOptions JOpt = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        Dictionary<string, Func<Session, Inp, JsonObject>> actions;

        Dictionary<string, Func<Session, Inp, JsonObject>> Actions => actions ??= new()
        {
            ["login"] = Login, ["logout"] = Logout, ["flex.mobile_version"] = MobileVersion,
            ["personnel.view_profile"] = ViewProfile, ["personnel.update_profile"] = UpdateProfile,
            ["mobile.state_listing"] = (s, i) => Ok(new JsonObject { ["statelist"] = D["states"].DeepClone() }),
            ["mobile.olevel_listing"] = OlevelListing,
            ["personnel.search_profile_olevel"] = SearchOlevel, ["personnel.search_profile"] = SearchProfile,
            ["dashboard.main_dashboard"] = MainDashboard, ["dashboard.manpower_headcount"] = Headcount, ["dashboard.view_calendar"] = ViewCalendar,
            ["leave.list_leave_entitlement"] = Entitlements, ["leave.compose_leave"] = ComposeLeave,
            ["mobile.leave_remark_listing"] = (s, i) => Ok(new JsonObject { ["leaveremarklist"] = Arr(D["remarks"].AsArray().Where(r => Str(r["leavetypecode"]) == i["leavetype"]).Select(r => r.DeepClone())) }),
            ["mobile.ilness_listing"] = (s, i) => Ok(new JsonObject { ["illnesslist"] = Arr(D["illnesses"].AsArray().Select(r => { var o = Clone(r); o["companyregno"] = "IXM"; return (JsonNode)o; })) }),
            ["leave.submit_leave"] = SubmitLeave, ["leave.view_leave_status"] = ViewLeaveStatus,
            ["leave.list_leave_to_approve"] = ListToApprove, ["leave.approve_leave"] = (s, i) => Decide(s, i, true),
            ["leave.reject_leave"] = (s, i) => Decide(s, i, false), ["leave.bulk_approve"] = BulkApprove,
            ["announcement.view_announcement"] = ViewAnnouncements, ["announcement.save_announcement_as_read"] = SaveAsRead,
            ["medical.view_medical_balance"] = MedicalBalance, ["medical.find_clinic"] = FindClinic,
            ["pms.view_appraisal"] = ViewAppraisal, ["personnel.view_nok"] = ViewNok,
            ["mobile.relationship_listing"] = (s, i) => Ok(new JsonObject { ["relationshiplist"] = Arr(D["relationships"].AsArray().Select(r => Master(r, "isadoptedchild showinrecruitment"))) }),
            ["mobile.marital_status_listing"] = (s, i) => Ok(new JsonObject { ["maritalstatuslist"] = Arr(D["maritalstatuses"].AsArray().Select(r => Master(r, "tcwocmale tcwcmale tcwocfemale tcwcfemale issingle ismarried isdivorcee iswidow iswidower"))) }),
            ["personnel.create_nok"] = (s, i) => SaveNok(s, i, false), ["personnel.update_nok"] = (s, i) => SaveNok(s, i, true),
        };

        /// <summary>A master-list row with its int flags present (0 when not in data.json) and companyregno.</summary>
        static JsonNode Master(JsonNode r, string intFields)
        {
            var o = Clone(r);
            foreach (var f in intFields.Split(' ')) o[f] ??= 0;
            o["companyregno"] = "IXM";
            return o;
        }

        // ---- POST /hrms/webservice_json ----
        public async Task JsonEndpoint(HttpContext ctx)
        {
            var env = await ReadEnvelope(ctx.Request);
            JsonObject res;
            if (env == null) res = Err("Invalid request: the body must be a JSON object");
            else lock (Gate) res = Handle(env);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(res.ToJsonString(JOpt));
        }

        JsonObject Handle(JsonObject env)
        {
            var action = Str(env["action_name"]);
            if (!Auth(env, out var sess)) return Err("Invalid signature/session");
            if (!Actions.TryGetValue(action, out var f)) return Err("Unknown action: " + action);
            try { return f(sess, new Inp(env["input"])); }
            catch (Exception e) { return Err("Request could not be processed: " + e.Message); }
        }

        /// <summary>The JSON body (or an url-encoded form with the same fields, `input` as JSON text).</summary>
        static async Task<JsonObject> ReadEnvelope(HttpRequest req)
        {
            try
            {
                if (req.HasFormContentType)
                {
                    var form = await req.ReadFormAsync();
                    var o = new JsonObject();
                    foreach (var kv in form) o[kv.Key] = kv.Value.ToString();
                    if (o["input"] != null) o["input"] = JsonNode.Parse(Str(o["input"]));
                    return o;
                }
                using var r = new StreamReader(req.Body, Encoding.UTF8);
                return JsonNode.Parse(await r.ReadToEndAsync()) as JsonObject;
            }
            catch { return null; }
        }

        // ---- signature and session (PROTOCOL.md 0.3) ----
        static string Hmac(string key, string msg) =>
            Convert.ToBase64String(HMACSHA1.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(msg)));

        bool Auth(JsonObject env, out Session sess)
        {
            sess = null;
            string akid = Str(env["access_key_id"]), act = Str(env["action_name"]), tok = Str(env["tokenid"]),
                ts = Str(env["timestamp"]), sig = Str(env["signature"]), secret = Cfg["SecretKey"] ?? "";
            if (sig == "" || akid != (Cfg["AccessKeyId"] ?? "")) return false;
            string msg = tok + act + ts + akid;
            if (act == "login") return sig == Hmac(secret + tok, msg) || sig == Hmac(secret, msg);
            if (act == "flex.mobile_version") return sig == Hmac(secret, msg);
            var ttl = TimeSpan.FromMinutes(Math.Max(60, Cfg.GetValue("SessionMinutes", 300)));
            foreach (var old in Sessions.Values.Where(s => DateTime.UtcNow - s.Last > ttl).ToList()) Sessions.Remove(old.Token);
            if (tok == "" && act == "logout") // MainPage's logout sends no tokenid: try every live session's key
                sess = Sessions.Values.FirstOrDefault(s => sig == Hmac(secret + s.Token, msg));
            else if (Sessions.TryGetValue(tok, out var s) && sig == Hmac(secret + tok, msg)) sess = s;
            if (sess != null) sess.Last = DateTime.UtcNow;
            return sess != null;
        }

        // ---- /hrms/webservice_json_attachment: multipart upload, JSON/form POST download, GET with a raw query ----
        public async Task AttachmentEndpoint(HttpContext ctx)
        {
            var req = ctx.Request;
            if (HttpMethods.IsPost(req.Method) && (req.ContentType ?? "").Contains("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                var res = await Upload(req);
                ctx.Response.ContentType = "application/json; charset=utf-8";
                await ctx.Response.WriteAsync(res.ToJsonString(JOpt));
                return;
            }
            var env = HttpMethods.IsGet(req.Method) ? RawQuery(req.QueryString.Value) : await ReadEnvelope(req);
            if (env == null) { ctx.Response.StatusCode = 400; return; }
            int code; (byte[] Bytes, string Type)? file = null;
            lock (Gate)
            {
                if (!Auth(env, out var s)) code = 403;
                else
                {
                    var name = Str(env["filename"]);
                    string rel = Str(env["action_name"]) switch
                    {
                        "leave.view_attachment" when Leaves.Any(l => l.File == name && (l.Staff == s.Staff.No || l.Approver == s.Staff.No)) => "LEAVE/" + name,
                        "announcement.view_attachment" when D["announcements"].AsArray().Any(a => Str(a["ann_filename"]) == name) => "ANNOUNCEMENT/" + name,
                        "personnel.view_nok_attachment" when MyNokFiles(s.Staff).Contains(name) => "NOK/" + name,
                        _ => null
                    };
                    file = rel == null || name == "" ? null : GetFile(rel);
                    code = file == null ? 404 : 200;
                }
            }
            await SendFile(ctx, code, file);
        }

        /// <summary>The app does not url-encode its query: percent-decode only, so a Base64 '+' stays a '+'.</summary>
        static JsonObject RawQuery(string qs)
        {
            var o = new JsonObject();
            foreach (var part in (qs ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int k = part.IndexOf('=');
                o[Uri.UnescapeDataString(k < 0 ? part : part[..k])] = Uri.UnescapeDataString(k < 0 ? "" : part[(k + 1)..]);
            }
            return o;
        }

        static async Task SendFile(HttpContext ctx, int code, (byte[] Bytes, string Type)? file)
        {
            ctx.Response.StatusCode = code;
            if (code != 200 || file == null) { await ctx.Response.WriteAsync(code == 403 ? "Invalid signature/session" : "Not found"); return; }
            ctx.Response.ContentType = file.Value.Type ?? "application/octet-stream";
            await ctx.Response.Body.WriteAsync(file.Value.Bytes);
        }

        static JsonObject UploadErr(string msg) => new() { ["status"] = "error", ["error_msg"] = msg, ["security-error"] = msg };

        async Task<JsonObject> Upload(HttpRequest req)
        {
            IFormCollection form;
            try { form = await req.ReadFormAsync(); } catch (Exception e) { return UploadErr("Invalid upload: " + e.Message); }
            var env = new JsonObject();
            foreach (var kv in form) env[kv.Key] = kv.Value.ToString();
            var file = form.Files["file"] ?? form.Files.FirstOrDefault();
            byte[] bytes = null;
            if (file != null && file.Length <= Cfg.GetValue("MaxUploadBytes", 5 << 20))
            {
                using var ms = new MemoryStream();
                await file.CopyToAsync(ms);
                bytes = ms.ToArray();
            }
            lock (Gate)
            {
                if (!Auth(env, out var s)) return UploadErr("Invalid signature/session");
                if (file == null) return UploadErr("No file received");
                var type = TypeOf(file.FileName); // the app sends e.g. "image/jpg": the extension decides
                if (type == null) return UploadErr("File type not allowed");
                if (bytes == null) return UploadErr("File too large (max 5 MB)");
                var me = s.Staff.No;
                switch (Str(env["action_name"]))
                {
                    case "leave.submit_attachment":
                        var l = int.TryParse(Str(env["leave_no"]), out var no) ? Leaves.FirstOrDefault(x => x.No == no && x.Staff == me) : null;
                        if (l == null) return UploadErr("Leave application not found");
                        l.File = no + "_" + SafeName(file.FileName); l.Ctype = type;
                        Uploads["LEAVE/" + l.File] = (bytes, type);
                        return Ok();
                    case "personnel.submit_nok_attachment":
                        var wf = int.TryParse(Str(env["wfid"]), out var id) ? Wfs.FirstOrDefault(x => x.Id == id && x.Staff == me) : null;
                        if (wf == null) return UploadErr("Next of kin request not found");
                        var name = id + "_" + SafeName(file.FileName);
                        wf.Data["filename"] = name; wf.Data["contenttype"] = type;
                        Uploads["NOK/" + name] = (bytes, type);
                        return Ok();
                    default: return UploadErr("Unknown action: " + Str(env["action_name"]));
                }
            }
        }

        // ---- POST /hrms/webservice_json_photo_attachment (action_name = the picture's full URL) and GET /hrms/<path> ----
        public async Task PhotoEndpoint(HttpContext ctx)
        {
            var env = await ReadEnvelope(ctx.Request);
            if (env == null) { ctx.Response.StatusCode = 400; return; }
            int code; (byte[] Bytes, string Type)? file = null;
            lock (Gate)
            {
                if (!Auth(env, out var s)) code = 403;
                else
                {
                    var url = Str(env["action_name"]);
                    int i = url.IndexOf("/hrms/", StringComparison.OrdinalIgnoreCase);
                    var rel = (i >= 0 ? url[(i + 6)..] : url).Split('?')[0].TrimStart('/');
                    var parts = rel.Split('/');
                    bool allowed = parts.Length == 2 && (parts[0] is "PHOTO" or "ANNOUNCEMENT"
                        || parts[0] == "LEAVE" && Leaves.Any(l => l.File == parts[1] && (l.Staff == s.Staff.No || l.Approver == s.Staff.No))
                        || parts[0] == "NOK" && MyNokFiles(s.Staff).Contains(parts[1]));
                    file = allowed ? GetFile(Uri.UnescapeDataString(rel)) : null;
                    code = file == null ? 404 : 200;
                }
            }
            await SendFile(ctx, code, file);
        }

        /// <summary>Plain GET fallback for the public pictures (staff photos, announcement files); leave and NOK files need the signed forms.</summary>
        public async Task PlainFile(HttpContext ctx, string path)
        {
            path ??= "";
            (byte[] Bytes, string Type)? file = null;
            if (path.StartsWith("PHOTO/") || path.StartsWith("ANNOUNCEMENT/")) lock (Gate) file = GetFile(path);
            await SendFile(ctx, file == null ? 404 : 200, file);
        }
    }
}
