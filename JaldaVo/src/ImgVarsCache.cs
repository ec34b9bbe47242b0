/*
 * Caches image-variable data in static DataTables loaded over OleDb. dt holds ImgVars rows per
 * image and variable id, Variables holds the catalogue that maps variable names to ids, and Imgs
 * holds image records. Fill and FillImgs turn comma-separated id lists into chunked IN queries,
 * while FillVariables loads the catalogue once. Lookups turn names into ids through Variables and
 * then read or edit rows in dt, and GetVariable loads a missing image on demand with the
 * connection string stored by the last Fill. ParseVariable expands %%Name%% and %%LOC(...)%%
 * placeholders in text over up to five passes.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Threading;

namespace JaldaVo
{
    class ImgVarsCache
    {
        /// <summary>
        /// ImgVars row cache shared by all callers. Fill clears it on request and merges query
        /// results into it, UpdateVariable edits it in memory, and GetVariable and GetVariables
        /// read from it.
        /// </summary>
        private static DataTable dt = new DataTable();
        /// <summary>
        /// Stays null until FillVariables succeeds. While it is null, every name or id lookup
        /// returns its not-found value (-1 or null).
        /// </summary>
        private static DataTable Variables = null;
        /// <summary>
        /// Stays null until FillImgs runs. ImageRec reads it without a null check, so FillImgs must
        /// come first.
        /// </summary>
        private static DataTable Imgs = null;
        /// <summary>
        /// Set by every Fill call. GetVariable reuses it for on-demand loads, so Fill must have run
        /// once before a cache miss can be served.
        /// </summary>
        private static string VariablesConnectionString { set; get; }

        /// <summary>
        /// Keeps only entries that parse as long and writes them back in canonical form, so the
        /// result holds only digits, minus signs and commas. With the default integer style,
        /// ["12"," 7","x"] gives "12,7", and a list with no valid ids gives "".
        /// </summary>
        private static string JoinIds(IEnumerable<string> ids)
        {
            List<string> res = new List<string>();
            foreach (string s in ids)
            {
                long id;
                if (long.TryParse(s, out id))
                {
                    res.Add(id.ToString());
                }
            }
            return string.Join(",", res);
        }

        /// <summary>
        /// Loads ImgVars rows for the comma-separated ImgIds and merges them into dt, one IN query
        /// for each group that ChunkBy returns. Each query is tried up to 40 times with a 200 ms
        /// pause between tries. A group that fails every time is skipped and no exception reaches
        /// the caller.
        /// </summary>
        public static void Fill(string ConnectionString, string ImgIds, bool clear = true)
        {
            VariablesConnectionString = ConnectionString;
            using (OleDbConnection conn = new OleDbConnection(ConnectionString))
            {
                using (OleDbDataAdapter adap = new OleDbDataAdapter())
                {
                    OleDbCommand cmd = conn.CreateCommand();
                    foreach (List<string> sl in ImgIds.Split(',').ToList().ChunkBy(100))
                    {
                        // Only numbers that passed long.TryParse reach the IN list. If no entry in
                        // the group parsed, sIds is empty and the while loop below never runs for
                        // this group.
                        string sIds = JoinIds(sl);
                        cmd.CommandText = string.Format("Select * from ImgVars where ImageId in ({0}) order by imageId,varId", sIds.TrimEnd(','));
                        adap.SelectCommand = cmd;
                        using (DataSet ds = new DataSet())
                        {
                            int NRetry = 40;
                            bool bOpen = false;
                            while (NRetry != 0 && !string.IsNullOrEmpty(sIds))
                            {
                                // The cache is emptied at most once per call, before the first
                                // query attempt. Setting clear to false keeps retries and later
                                // groups from wiping rows that were already merged.
                                if (clear)
                                {
                                    dt.Clear();
                                }
                                clear = false;
                                try
                                {
                                    // bOpen records whether Open succeeded, so the catch only
                                    // closes a connection that was actually opened.
                                    conn.Open(); bOpen = true;
                                    // A start record of 0 and a maximum of 0 fetch every row of
                                    // the query.
                                    adap.Fill(ds, 0, 0, "Result");
                                    conn.Close();
                                    // dt starts with no columns, so it takes its schema from the
                                    // first result merged into it.
                                    dt.Merge(ds.Tables["Result"]);
                                    // Setting NRetry to zero ends the loop after a successful
                                    // group.
                                    NRetry = 0;
                                }
                                catch (Exception e)
                                {
                                    if (bOpen)
                                    {
                                        conn.Close();
                                    }
                                    bOpen = false;
                                    // NRetry counts down from 40 to 1. A failure is logged only on
                                    // the first try and on the last, so a group that never
                                    // succeeds writes two entries.
                                    if (NRetry == 40) // Nur einmal pro Aufruf den Eintrag schreiben!
                                    {
                                        TraceLog.Log($"Exception in QueryRecords() ImgVars:{e.Message}", null);
                                    }
                                    else if (NRetry == 1) // Beim letzten fehlgeschlagenen Versuch hier schreiben
                                    {
                                        TraceLog.Log($"Exception in QueryRecords() ImgVars:{e.Message}", null);
                                    }
                                    // In the worst case this blocks the calling thread for about
                                    // 40 × 200 ms = 8 s per group.
                                    Thread.Sleep(200);
                                    NRetry--;
                                }
                            }
                        } // Using 
                    }
                }
            }
        }

        /// <summary>
        /// Loads the whole Variables table on the first successful call; later calls do nothing
        /// while the table is non-null. On failure the field is reset to null and the exception is
        /// rethrown, so the next call tries again.
        /// </summary>
        public static void FillVariables(string ConnectionString)
        {
            if (Variables == null)
            {
                using (OleDbConnection conn = new OleDbConnection(ConnectionString))
                {
                    using (OleDbDataAdapter adap = new OleDbDataAdapter())
                    {
                        OleDbCommand cmd = conn.CreateCommand();
                        using (DataSet ds = new DataSet())
                        {
                            Variables = new DataTable();
                            cmd.CommandText = "Select * from Variables";
                            adap.SelectCommand = cmd;
                            try
                            {
                                conn.Open();
                                adap.Fill(ds, 0, 0, "Result");
                                conn.Close();
                            }
                            catch
                            {
                                Variables = null;
                                throw;
                            }
                            Variables = ds.Tables["Result"];
                        } // Using 
                    } // Using Adapter
                } // Using Conn
            }
        }

        /// <summary>
        /// Loads Img records only while Imgs is null, so later calls keep the first result even
        /// when they pass different ids. A failed query resets Imgs to null and rethrows, so the
        /// next call starts over.
        /// </summary>
        public static void FillImgs(string ConnectionString, string ImgIds)
        {
            OleDbConnection conn = new OleDbConnection(ConnectionString);
            OleDbDataAdapter adap = new OleDbDataAdapter();
            OleDbCommand cmd = conn.CreateCommand();
            DataSet ds = new DataSet();
            if (Imgs == null)
            {
                Imgs = new DataTable();
                foreach (List<string> sl in ImgIds.Split(',').ToList().ChunkBy(100))
                {
                    string sIds = JoinIds(sl);
                    if (!string.IsNullOrEmpty(sIds))
                    {
                        // The column name $id$ is wrapped in brackets so the database reads it as
                        // an identifier.
                        cmd.CommandText = string.Format("Select * from Img where [$id$] in ({0})", sIds.TrimEnd(','));
                        adap.SelectCommand = cmd;
                        try
                        {
                            conn.Open();
                            adap.Fill(ds, 0, 0, "Result");
                            conn.Close();
                        }
                        catch
                        {
                            Imgs = null;
                            throw;
                        }
                        Imgs.Merge(ds.Tables["Result"]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the variable's own VarID first, followed by the id of each '|'-separated name in
        /// its Exiv2 column. Example: VarID 7 with Exiv2 "A|B", where A resolves to 31 and B is
        /// unknown, gives [7,31]. An unmatched "IPTC." name is retried with "ITC.". The result is
        /// null when Variables is not loaded, the name is not found, or the lookup throws.
        /// </summary>
        public static List<Int64> GetVarIds(string Name)
        {
            try
            {
                List<Int64> VarIds = new List<long>();
                if (Variables != null)
                {
                    // The name is placed between single quotes in the filter. A name that contains
                    // a quote makes the filter throw, and the catch then returns null.
                    DataRow[] rows = Variables.Select("Name='" + Name + "'");
                    if (rows.Count() > 0)
                    {
                        VarIds.Add(Convert.ToInt32(rows[0]["VarID"]));
                        string exif = rows[0]["Exiv2"].ToString();
                        if (!String.IsNullOrEmpty(exif))
                        {
                            foreach (string s in exif.Split('|'))
                            {
                                int i = GetVarId(s);
                                if (i > -1)
                                {
                                    VarIds.Add(i);
                                }
                            }
                        }
                        return VarIds;
                    }
                    else if (Name.StartsWith("IPTC."))
                    {
                        // Replace changes every "IPTC." in the name, not only the prefix.
                        Name = Name.Replace("IPTC.", "ITC.");
                        rows = Variables.Select("Name='" + Name + "'");
                        if (rows.Count() > 0)
                        {
                            // This branch reads the first column by position rather than by name.
                            // It also adds each Exiv2 result as returned, including -1.
                            VarIds.Add(Convert.ToInt32(rows[0][0]));
                            string exif = rows[0]["Exiv2"].ToString();
                            if (!String.IsNullOrEmpty(exif))
                            {
                                foreach (string s in exif.Split('|'))
                                {
                                    VarIds.Add(GetVarId(s));
                                }
                            }
                            return VarIds;
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return null;
        }
        /// <summary>
        /// Resolves one name to its VarID, with the same "IPTC." to "ITC." fallback as GetVarIds.
        /// It returns -1 when Variables is not loaded, the name is unknown, or the lookup throws,
        /// and ParseField relies on that -1 to leave unknown placeholders alone.
        /// </summary>
        public static int GetVarId(string Name)
        {
            try
            {
                if (Variables != null)
                {
                    DataRow[] rows = Variables.Select("Name='" + Name + "'");
                    if (rows.Count() > 0)
                    {
                        return Convert.ToInt32(rows[0]["VarID"]);
                    }
                    else if (Name.StartsWith("IPTC."))
                    {
                        Name = Name.Replace("IPTC.", "ITC.");
                        rows = Variables.Select("Name='" + Name + "'");
                        if (rows.Count() > 0)
                        {
                            return Convert.ToInt32(rows[0]["VarID"]);
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return -1;
        }
        /// <summary>
        /// Reverse lookup by the catalogue's $ID$ column. It returns null when Variables is not
        /// loaded or the id is missing, so the Name of built ImageVariables is then null.
        /// </summary>
        public static string GetVarName(Int64 VarId)
        {
            try
            {
                if (Variables != null)
                {
                    DataRow[] rows = Variables.Select("$ID$=" + VarId.ToString());
                    if (rows.Count() > 0)
                    {
                        return rows[0]["Name"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Sets Cont and Modified on the cached row for the image and variable, adding the row if
        /// it is missing. The change stays in dt only.
        /// </summary>
        public static void UpdateVariable(Int64 ImageID, Int64 VarId, string Cont)
        {
            DataRow[] rows = dt.Select("ImageID=" + ImageID.ToString() + "AND VarID=" + VarId.ToString());
            DataRow row = null;
            if (rows.Count() > 0)
            {
                row = rows[0];
            }
            else
            {
                // NewRow needs dt to already have the ImageID, VarID, Cont and Modified columns,
                // which exist only after Fill has merged at least one result.
                row = dt.NewRow();
                row["ImageID"] = ImageID;
                row["VarID"] = VarId;
                dt.Rows.Add(row);
            }
            row["Cont"] = Cont;
            var d = DateTime.Now;
            // Builds a colon-separated timestamp in the Exif style: a month of 4 and a second of 7
            // become "04" and "07", and the year keeps all its digits.
            row["Modified"] = string.Format("{0,2:D2}:{1,2:D2}:{2,2:D2} {3,2:D2}:{4,2:D2}:{5,2:D2}",
                d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
        }


        /// <summary>
        /// Replaces each %%...%% placeholder in text. Matches are found once in the original text,
        /// and Replace swaps every copy of the same placeholder at once. Placeholders whose name
        /// resolves to no variable are left as they are.
        /// </summary>
        public static string ParseField(Int64 SLImgID, string text, ImageVariable[] vars = null)
        {
            string pattern = Regex.Escape("%%") + @"(.*?)%%";
            foreach (Match mtch in Regex.Matches(text, pattern))
            {
                // Matches shorter than six characters, as with an empty "%%%%", are not LOC fields.
                if (mtch.Value.StartsWith("%%LOC("))
                {
                    // For "%%LOC(Key)%%", Substring(6) gives "Key)%%" and TrimEnd removes the
                    // trailing '%' and ')' characters, leaving "Key".
                    string sLoc = mtch.Value.Substring(6).TrimEnd('%', ')');
                    SLAction act = new SLAction();
                    SLCommandArgs args = new SLCommandArgs(SLRoutedEventCommands.Perform,
                        sLoc, "Localize");
                    act.DoAction(args);
                    // If the action leaves no string in m_EventObject, sLoc is null and Replace
                    // removes the placeholder from the text.
                    sLoc = args.m_EventObject as string;

                    text = text.Replace(mtch.Value, sLoc);
                }
                else
                {
                    // Trim('%') strips the delimiters. An unknown name yields -1, which matches no
                    // variable, so GetVariable returns null and the placeholder stays.
                    int VariableID = GetVarId(mtch.Value.Trim('%'));
                    ImageVariable var = GetVariable(SLImgID, VariableID, vars);
                    if (var != null)
                    {
                        // The inserted content may itself contain placeholders, and the next pass
                        // of ParseVariable expands them.
                        text = text.Replace(mtch.Value, var.Cont);
                    }
                }
            }
            return text;
        }
        /// <summary>
        /// Runs ParseField up to five times and stops as soon as no "%%" remains. Example: if A
        /// holds "%%B%%" and B holds "x", then "%%A%%" becomes "%%B%%" after pass 1 and "x" after
        /// pass 2. Chains deeper than five levels leave "%%" in the result.
        /// </summary>
        public static string ParseVariable(Int64 SLImgID, string str, ImageVariable[] vars = null)
        {
            int i = 0;
            for (i = 0; i < 5; i++)  // Max 5 Rekursionen
            {
                if (str.IndexOf("%%") >= 0)
                    str = ParseField(SLImgID, str, vars);
                else
                    break;
            }
            return str;
        }

        /// <summary>
        /// When vars is given, only that array is searched, and SingleOrDefault throws if two
        /// entries share the VarId. Otherwise dt is searched. If dt has no rows at all for the
        /// image, the image is loaded through Fill without clearing and the search is repeated. An
        /// image with some cached rows but not this variable returns null with no reload.
        /// </summary>
        public static ImageVariable GetVariable(Int64 ImageID, Int64 VarId, ImageVariable[] vars = null)
        {
            if (vars != null)
            {
                return vars.Where(q => q.VarId == VarId).SingleOrDefault();
            }
            DataRow[] rows = dt.Select("ImageID=" + ImageID.ToString() + "AND VarID=" + VarId.ToString());
            if (rows.Count() > 0)
            {
                ImageVariable v = new ImageVariable()
                {
                    ImageId = Convert.ToInt64(rows[0]["ImageId"]),
                    VarId = Convert.ToInt64(rows[0]["VarId"]),
                    Cont = Convert.ToString(rows[0]["Cont"]),
                    Modified = Convert.ToString(rows[0]["Modified"])
                };
                return v;
            }
            else
            {
                rows = dt.Select("ImageID=" + ImageID.ToString());
                if (rows.Count() == 0)
                {
                    // Uses the connection string stored by the most recent Fill call.
                    Fill(VariablesConnectionString, ImageID.ToString(), false);
                    rows = dt.Select("ImageID=" + ImageID.ToString() + "AND VarID=" + VarId.ToString());
                    if (rows.Count() > 0)
                    {
                        ImageVariable v = new ImageVariable()
                        {
                            ImageId = Convert.ToInt64(rows[0]["ImageId"]),
                            VarId = Convert.ToInt64(rows[0]["VarId"]),
                            Cont = Convert.ToString(rows[0]["Cont"]),
                            Modified = Convert.ToString(rows[0]["Modified"])
                        };
                        return v;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Reads the image's variables from the database and expands placeholders in each Cont
        /// against the same array, so references resolve within that image only. Cont is updated in
        /// place, so later entries see the already expanded content of earlier ones.
        /// </summary>
        public ImageVariable[] GetAndParseVariables(Int64 ImageID, string ConnectionStringImgVars)
        {

            ImageVariable[] vv = GetImageVariables(ImageID, ConnectionStringImgVars);
            foreach (var v in vv)
            {
                if (v.Cont.Contains("%%"))
                {
                    v.Cont = ParseVariable(ImageID, v.Cont, vv);
                }
            }
            return vv;
        }

        /// <summary>
        /// Queries ImgVars directly for one image and does not touch dt. Names come from
        /// GetVarName, so they are null unless FillVariables has run.
        /// </summary>
        public ImageVariable[] GetImageVariables(Int64 ImageID, string ConnectionStringImgVars)
        {

            OleDbConnection conn = new OleDbConnection(ConnectionStringImgVars);
            OleDbDataAdapter adap = new OleDbDataAdapter();
            OleDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = string.Format("Select * from ImgVars where ImageId in ({0}) order by imageId,varId", ImageID);
            adap.SelectCommand = cmd;
            DataSet ds = new DataSet();
            conn.Open();
            adap.Fill(ds, 0, 0, "Result");
            conn.Close();
            DataRow[] rows = ds.Tables["Result"].Select("ImageID=" + ImageID.ToString());
            ImageVariable[] vars = new ImageVariable[rows.Count()];
            int i = 0;
            foreach (DataRow row in rows)
            {
                vars[i++] = new ImageVariable()
                {
                    ImageId = Convert.ToInt64(row["ImageId"]),
                    VarId = Convert.ToInt64(row["VarId"]),
                    Cont = Convert.ToString(row["Cont"]),
                    Modified = Convert.ToString(row["Modified"]),
                    Name = GetVarName(Convert.ToInt64(row["VarId"]))
                };
            }
            return vars;

        }

        /// <summary>
        /// Builds the image's variables from dt alone, with no database access. It returns an empty
        /// array when nothing is cached for the image.
        /// </summary>
        public static ImageVariable[] GetVariables(Int64 ImageID)
        {
            DataRow[] rows = dt.Select("ImageID=" + ImageID.ToString());
            ImageVariable[] vars = new ImageVariable[rows.Count()];
            int i = 0;
            foreach (DataRow row in rows)
            {
                vars[i++] = new ImageVariable()
                {
                    ImageId = Convert.ToInt64(row["ImageId"]),
                    VarId = Convert.ToInt64(row["VarId"]),
                    Cont = Convert.ToString(row["Cont"]),
                    Modified = Convert.ToString(row["Modified"]),
                    Name = GetVarName(Convert.ToInt64(row["VarId"]))
                };
            }
            return vars;
        }

        /// <summary>
        /// Looks the image up by $ID$ in Imgs. It returns null when no record matches.
        /// </summary>
        public static DataRow ImageRec(Int64 ImageID)
        {
            DataRow[] rows = Imgs.Select("$ID$=" + ImageID.ToString());
            if (rows.Count() > 0)
            {
                return rows[0];
            }
            return null;
        }
    }
}
