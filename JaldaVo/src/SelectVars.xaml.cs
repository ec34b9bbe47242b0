/*
 * Shows database variables in a tree grouped by type, lets the user tick them, and stores the
 * ticked set as XML in the StandardSet row of a SearchSel table. When the control becomes visible,
 * newGroup queries the Variables table once per type group, LoadSelectedVars reads the stored XML
 * and ticks matching VarIDs, and change flags are cleared. SaveSelectedVars later writes the ticks
 * back and reports whether any group changed, while the static GetAllowedVarsList reads the same
 * XML for other callers. When the stored selection is missing or unreadable, both readers fall
 * back to every variable except the names in deslectedVars. Each method that touches the database
 * opens its own ADODB connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using ADODB;


namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for SelectVars.xaml
    /// </summary>
    public partial class SelectVars : UserControl
    {
        /// <summary>
        /// Base Type codes for each variable group; CreateBitwiseSelectionByVartypeForSQL ORs extra
        /// flag values onto them to build the SQL filter.
        /// </summary>
        public enum VarTypes : int
        {
            typeUser = 0,// ftVAR_USERDEF_BIT,
            typeSystem = 1,
            typeExif = 2, //(ftVAR_GROUP_BIT),
            typeIPTC = 3,
            typeWindows = 7
        }
        /// <summary>
        /// Backed by a static field, so every instance and the static GetAllowedVarsList share one
        /// connection string, whichever was set last.
        /// </summary>
        public string ConnectionString { get => _ConnectionString; set => _ConnectionString = value; }

        static private string _ConnectionString;

        /// <summary>
        /// Variable names left unticked in the default selection used when no stored selection can
        /// be read. They are matched exactly against the Name column, which the tree keeps as
        /// RawName.
        /// </summary>
        private static String[] deslectedVars = new String[] { "ImageCropSizeX", "ImageCropSizeY", "SLFullPath",
       "ImageId","FileSize","BackupMedia","OffloadMedia","ResolutionDPI",
"EXIF.SerialNumber","EXIF.Orientation","EXIF.Flash","EXIF.ISOSpeedRatings","EXIF.ExposureProgram",
"EXIF.ExposureTime","EXIF.FNumber","EXIF.ShutterSpeedValue","EXIF.ApertureValue","EXIF.ExposureBiasValue",
"EXIF.MaxApertureValue","EXIF.SubjectDistance","EXIF.LightSource","EXIF.FocalLength","EXIF.FocalPlaneXResolution",
"EXIF.FocalplaneUnits","EXIF.MeteringMode","EXIF.CompressedBitsPerPixel","EXIF.PixelXDimension","EXIF.PixelYDimension",
"EXIF.ResX","EXIF.ResY","EXIF.Firmware"};



        public SelectVars()
        {
            InitializeComponent();

            // Points the shared connection string at a fixed Jet OLE DB database file.
            // GetAllowedVarsList has no connection string until some instance has run this.
            ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source= F:\\StudioLine\\DataBase\\StudioLine3.mdb; Locale Identifier=1033";

        }
        /// <summary>
        /// Returns the quoted value of the first ';'-separated entry that starts with What,
        /// ignoring case. The value is the text between that entry's first and last double quote.
        /// For example, Param en="Tree";de="Baum" with What "DE" gives Baum. Returns an empty
        /// string when no entry matches.
        /// </summary>
        public string DecodeSLParams(string Param,string What)
        {
            string Ret="";
            string[] splitter1 = Param.Split(new Char[] { ';' });
            foreach (string Val in splitter1)
            {
              // This is a prefix match: a shorter What also matches a longer key that begins with
              // it, and the first such entry wins.
              if(  Val.ToUpper().IndexOf(What.ToUpper()) == 0)
              {
                  Ret = Val.Substring(Val.IndexOf('"') + 1, Val.LastIndexOf('"') - (Val.IndexOf('"') + 1));
                    return Ret;
              }
           
            }
            return Ret;
        }
        /// <summary>
        /// Builds one group node with a localized heading, falling back to a fixed English label
        /// when the lookup is empty. It adds one child per matching Variables row, in OrderInDspl
        /// order. Each child keeps the raw Name in RawName and takes VarID narrowed to Int16. It
        /// shows the LocName entry for the UI culture, or the raw Name when LocName is empty. A
        /// type outside the enum leaves the heading unset but still runs the query.
        /// </summary>
        public VariablesTreeViewModel newGroup(VarTypes type)
        {
            VariablesTreeViewModel Ret = new VariablesTreeViewModel();
            switch (type)
            {
                case VarTypes.typeUser:
                    Ret.Name = SLLocalizer.GetLocalized("DP_TYPE_VAR_USER");
                    if (string.IsNullOrEmpty(Ret.Name))
                    {
                        Ret.Name = "User!";
                    }
                    
                    break;
                case VarTypes.typeSystem:
                    Ret.Name = SLLocalizer.GetLocalized("DP_TYPE_VAR_SYSTEM");
                    if (string.IsNullOrEmpty(Ret.Name)) Ret.Name = "System!";
                    break;
                
                case VarTypes.typeExif:
                    Ret.Name = SLLocalizer.GetLocalized("DP_TYPE_VAR_EXIF");
                    if (string.IsNullOrEmpty(Ret.Name)) Ret.Name = "Exif!";
                    break;
                case VarTypes.typeIPTC:
                    Ret.Name = SLLocalizer.GetLocalized("DP_TYPE_VAR_ITC");
                    if (string.IsNullOrEmpty(Ret.Name)) Ret.Name = "IPTC!";

                    break;
                case VarTypes.typeWindows:
                    Ret.Name = SLLocalizer.GetLocalized("DP_TYPE_VAR_WINDOWS");
                    if (string.IsNullOrEmpty(Ret.Name)) Ret.Name = "Windows!";
                    break;
            }
            ADODB.Connection Conn = new ADODB.ConnectionClass();
            // Opened outside the try, so a failed open propagates to the caller before any cleanup
            // is needed.
            Conn.Open(ConnectionString, "", "", -1);
            ADODB.Recordset rs = null;
            try
            {

            // The WHERE clause comes from CreateBitwiseSelectionByVartypeForSQL and is built only
            // from integers.
            String strSql1 = String.Format("SELECT *  from Variables WHERE {0} ORDER BY OrderInDspl", CreateBitwiseSelectionByVartypeForSQL((int)type));
            object result;
            rs = Conn.Execute(strSql1, out result, -1);
            if (!rs.EOF)
                rs.MoveFirst();

            while (!rs.EOF)
            {
                VariablesTreeViewModel V1 = new VariablesTreeViewModel();
                // LocName is decoded by DecodeSLParams with MainView.GetUICulture() as the key.
                var locName = rs.Fields["LocName"].Value.ToString();
                V1.RawName = rs.Fields["Name"].Value.ToString();
                if (!string.IsNullOrEmpty(locName))
                {
                    V1.Name = DecodeSLParams(locName, MainView.GetUICulture());
                }
                else
                {
                    V1.Name = rs.Fields["Name"].Value.ToString();
                }
                // Convert.ToInt16 throws for a VarID outside the Int16 range. The exception
                // propagates out after the finally has closed the connection.
                V1.VarID = Convert.ToInt16(rs.Fields["VarID"].Value);
                Ret.Children.Add(V1);

                rs.MoveNext();
            }
            }
            finally
            {
                // The nested finally closes the connection even if closing the recordset throws.
                try
                {
                    if (rs != null)
                        rs.Close();
                }
                finally
                {
                    Conn.Close();
                }
            }
            return Ret;
        }




       /// <summary>
       /// Builds an OR list of Type values: the base code, the code plus 256, 512 and 768, and
       /// those four again with 4096 added. Four more values with 8192 added are included when
       /// MainView.IsMinProduct returns true for the Classic product value and feature 13 reports
       /// allowed. For typeExif (2) the standard list is 2, 258, 514, 770, 4098, 4354, 4610, 4866,
       /// and the extended one adds 8194, 8450, 8706, 8962. Bitwise OR equals addition here because
       /// the enum codes stay below 256.
       /// </summary>
       private string CreateBitwiseSelectionByVartypeForSQL(int nVarType)
        {
            SLAction SLA = new SLAction();
            bool bIsMin = SLA.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 13);
            string strVal;
            if ((nVarType & 0xF000) == 1)
            {
                strVal = String.Format("(Type={0} OR Type={1} OR Type={2} OR Type={3})",
            nVarType, nVarType | 256, nVarType | 512,
                nVarType | 768);    
            }
            else if (MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic) && bIsMin)
            {
                strVal = String.Format(
                    "(Type={0} OR Type={1} OR Type={2} OR Type={3}OR Type={4} OR Type={5} OR Type={6} OR Type={7} OR"
                    + " Type={8} OR Type={9} OR Type={10} OR Type={11})",
            nVarType, nVarType | 256, nVarType | 512,
            nVarType | 768,
            nVarType | 4096, nVarType | 4352,
            nVarType | 4608,
            nVarType | 4864,
            nVarType | 8192, nVarType | 8448,
            nVarType | 8704,
            nVarType | 8960);
            }

            else
            {
                strVal = String.Format(
                    "(Type={0} OR Type={1} OR Type={2} OR Type={3} OR Type={4} OR Type={5} OR Type={6} OR Type={7})",
            nVarType, nVarType | 256, nVarType | 512,
            nVarType | 768,
            nVarType | 4096, nVarType | 4352,
            nVarType | 4608,
            nVarType | 4864);
            }
            return strVal;
        }
        // The IsVisibleChanged event handler
        private void UserControl_IsVisibleChanged(object senderu, DependencyPropertyChangedEventArgs eu)
        {
            FrameworkElement FE = senderu as FrameworkElement;
            if (FE != null)
            {
                if (FE.IsVisible)
                {
                    // Rebuilds all five groups from the database every time the control becomes
                    // visible, so ticks not saved with SaveSelectedVars are discarded.
                    List<VariablesTreeViewModel> Vars = new List<VariablesTreeViewModel>();
                    Vars.Add(newGroup(VarTypes.typeUser));
                    Vars.Add(newGroup(VarTypes.typeSystem));
                    Vars.Add(newGroup(VarTypes.typeExif));
                    Vars.Add(newGroup(VarTypes.typeIPTC));
                    Vars.Add(newGroup(VarTypes.typeWindows));
                    foreach (VariablesTreeViewModel v1 in Vars)
                    {
                        // Order matters: groups are initialized, ticks are loaded, then change
                        // flags are cleared. That way the ticks loaded here do not count as
                        // changes when SaveSelectedVars later calls IsChanged.
                        v1.Initialize();
                    }
                    LoadSelectedVars(Vars);

                    foreach (VariablesTreeViewModel v1 in Vars)
                    {
                        v1.ClearChanged();
                    }
                    trvVariablesCtrl.ItemsSource = Vars;
                }
            }
        }
        public Stream GenerateStreamFromString(string s)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(s));
        }
        /// <summary>
        /// Serializes every ticked child as a Variable element with VarID and Name attributes under
        /// a Selected root. It stores the XML with an UPDATE on the StandardSet row of SearchSel.
        /// The return value tells whether any group reports a change since ClearChanged, and it
        /// does not depend on the write succeeding. Returns false without writing when no list is
        /// bound, as before the control is first shown.
        /// </summary>
        public Boolean SaveSelectedVars() //returns true if there was a change in the selection
        {
            var items = trvVariablesCtrl.ItemsSource as List<VariablesTreeViewModel>;
            if (items == null)
            {
                return false;
            }
            String s1 = "";
            StringWriter stringWriter = new StringWriter();

            using (XmlWriter wr = new XmlTextWriter(stringWriter))
            {
                wr.WriteStartDocument();
                wr.WriteStartElement("Selected");
                foreach (VariablesTreeViewModel V1 in items)
                {
                    foreach (VariablesTreeViewModel V2 in V1.Children)
                    {
                        // Only children whose IsChecked equals true are written; group nodes
                        // themselves never are.
                        if (V2.IsChecked == true)
                        {
                            wr.WriteStartElement("Variable");
                            wr.WriteAttributeString("VarID", V2.VarID.ToString());
                            wr.WriteAttributeString("Name", V2.Name);
                           
                            wr.WriteEndElement();
                        }
                    }
                }
                wr.WriteEndElement();
                wr.WriteEndDocument();
                 s1 = stringWriter.ToString();
            }
            if (s1.Length < 7)
            {
                TraceLog.Log("Writing empty Variables Search String?");
                return false;
            }


            ADODB.Connection Conn = new ADODB.ConnectionClass();
            Conn.Open(ConnectionString, "", "", -1);

            Object refRecAffected;
            try
            {
              // Creates the table and its StandardSet row, with empty xml, on first use. Both
              // statements share one try, so when the table already exists the CREATE throws and
              // the INSERT is skipped, leaving the existing row in place.
              Conn.Execute(string.Format("Create Table SearchSel (Name NTEXT,xml NTEXT)"), out refRecAffected, -1);
                Conn.Execute(string.Format("Insert into SearchSel (Name,xml) VALUES ('StandardSet','')"), out refRecAffected, -1);
            }
            catch (Exception Ex1)
            {

            }
            try
            {
                ADODB.Command Cmd = new ADODB.CommandClass();
                Cmd.ActiveConnection = Conn;
                Cmd.CommandText = "Update SearchSel Set xml=? WHERE Name= 'StandardSet' ";
                // The XML goes in as a parameter rather than inside the SQL text, so quotes in
                // names need no escaping. Its size is the string length in characters.
                Cmd.Parameters.Append(Cmd.CreateParameter("xml", ADODB.DataTypeEnum.adLongVarWChar, ADODB.ParameterDirectionEnum.adParamInput, s1.Length, s1));
                object missing = Type.Missing;
                Cmd.Execute(out refRecAffected, ref missing, -1);
            }
            catch(Exception Ex2)
            {
                TraceLog.Log(Ex2.Message);
            }
            Conn.Close();
            bool bRet = false;
            foreach (VariablesTreeViewModel V1 in items)
            {
                if(V1.IsChanged())
                {
                    bRet = true;
                    break;
                }
            }
            return bRet;
        }
        /// <summary>
        /// Static reader for the stored selection: returns the VarIDs listed in the StandardSet
        /// XML. If the row is missing, its xml is shorter than seven characters, or parsing fails,
        /// it returns the VarID of every Variables row whose Name is not in deslectedVars. It uses
        /// the static connection string, so a SelectVars instance must have been constructed first.
        /// </summary>
        public static List<Int32> GetAllowedVarsList()
        {
            ADODB.Connection Conn = new ADODB.ConnectionClass();

            bool bError = false;
            Conn.Open(_ConnectionString, "", "", -1);
            string s1 = "";
            Object refRecAffected;
            List<Int32> SelectedVars = new List<int>();
            try
            {
                ADODB.Recordset rs2 = Conn.Execute(string.Format("SELECT * from SearchSel WHERE Name= '{0}' ", "StandardSet"), out refRecAffected, -1);
                // Reading a field with no current row raises an error, so a missing StandardSet
                // row also ends in the fallback.
                rs2.MoveFirst();
                s1 = rs2.Fields["xml"].Value.ToString();
                // The row created by SaveSelectedVars starts with an empty xml value, so before
                // the first save this path takes the fallback.
                if( s1.Length < 7)
                {
                    bError = true;
                    TraceLog.Log("Got empty Search string?");
                }
                rs2.Close();
            }
            catch (Exception Ex2)
            {
                TraceLog.Log(Ex2.Message);
                bError = true;
            }
            if (bError == false)
            {
                System.Data.DataSet ds = new System.Data.DataSet();
                try
                {

                    TextReader stringReader = new StringReader(s1);
                    XmlTextReader xmlReader = new XmlTextReader(stringReader);
                    // A DTD in the stored XML makes reading throw, which also leads to the
                    // fallback.
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    ds.ReadXml(xmlReader);

                    int varid = 0;
                    // If the XML has no Variable element, for instance when nothing was ticked,
                    // the DataSet has no Variable table. This lookup then fails and the fallback
                    // list is used.
                    foreach (System.Data.DataRow row in ds.Tables["Variable"].Rows)
                    {
                        varid = Convert.ToInt32(row["VarID"]);
                        SelectedVars.Add(varid);
                    }
                }
                catch (Exception Ex3)
                {
                    bError = true;
                }
            }
            if(bError == true)
            {
                try
                {
                    ADODB.Recordset rs2 = Conn.Execute(string.Format("SELECT VarID,Name from Variables"), out refRecAffected, -1);
                    int varid = 0;
                    string sName = "";
                    rs2.MoveFirst();
                   

                    while (rs2.EOF == false)
                    {
                        varid = Convert.ToInt32(rs2.Fields["VarID"].Value);
                        sName = rs2.Fields["Name"].Value.ToString();
                        bool bfind = true;
                        // An exact, case-sensitive comparison; the loop keeps going after a match,
                        // but the result is the same.
                        foreach (String s2 in deslectedVars)
                        {
                            if (s2 == sName)
                            {
                                bfind = false;
                            }
                        }
                        if(bfind)
                        {
                            SelectedVars.Add(varid);
                        }
                        rs2.MoveNext();
                    }
                    rs2.Close();
                }
                catch (Exception ExX)
                {
                    TraceLog.Log(ExX.Message);
                 
                }
            }

            Conn.Close();
            return SelectedVars;
        }
        /// <summary>
        /// Applies the stored selection to freshly built groups. On success, a child is ticked when
        /// its VarID appears in the stored list, and other children are left as built rather than
        /// unticked. When the stored XML is missing, short or unreadable, every child is ticked
        /// except those whose RawName is in deslectedVars. This matches GetAllowedVarsList's
        /// fallback.
        /// </summary>
        public void LoadSelectedVars(List<VariablesTreeViewModel> Vars)
        {
            String s1 = "";
            ADODB.Connection Conn = new ADODB.ConnectionClass();

            bool bError = false;
            Conn.Open(ConnectionString, "", "", -1);
            Object refRecAffected;
            try
            {
                ADODB.Recordset rs2 = Conn.Execute(string.Format("SELECT * from SearchSel WHERE Name= '{0}' ", "StandardSet"), out refRecAffected, -1);
                rs2.MoveFirst();
                s1 = rs2.Fields["xml"].Value.ToString();
                if (s1.Length < 7)
                {
                    bError = true;
                    TraceLog.Log("Got empty Search string?");
                }
                rs2.Close();
                Conn.Close();
            }
            catch (Exception Ex2)
            {
                TraceLog.Log(Ex2.Message);
                bError = true;
            }
            List<Int32> SelectedVars = new List<int>();
            if (bError == false)
            {
                System.Data.DataSet ds = new System.Data.DataSet();
                try
                { 
                  
                    TextReader stringReader = new StringReader(s1);
                    XmlTextReader xmlReader = new XmlTextReader(stringReader);
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    ds.ReadXml(xmlReader);

                    int varid = 0;
                    foreach (System.Data.DataRow row in ds.Tables["Variable"].Rows)
                    {
                        varid = Convert.ToInt32(row["VarID"]);
                        SelectedVars.Add(varid);
                    }
                }
                catch (Exception Ex3)
                {
                    bError = true;
                }
            }
            foreach (VariablesTreeViewModel V1 in Vars)
            {
                foreach (VariablesTreeViewModel V2 in V1.Children)
                {
                    int varid = V2.VarID;
                    int nFound = -1;
                    if (bError == false)
                    {
                        foreach (int SelVarid in SelectedVars)
                        {
                            if (SelVarid == varid)
                            {
                                nFound = SelVarid;
                                break;
                            }
                        }
                    }
                        // On error, every child is ticked first, and the block below then unticks
                        // the excluded names.
                        if ((nFound != -1) || bError)
                        {
                            V2.IsChecked = true;
                        }
                    if(bError)
                    {
                        foreach (String s2 in deslectedVars)
                        {
                            if (s2 == V2.RawName)
                            {
                                V2.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }

    }
   
}
