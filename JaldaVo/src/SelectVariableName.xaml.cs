/*
 * Fills the TreeVars tree with one item per row of the Variables table, read through MainView's
 * read-only connection string. Each item's header and tag both hold the row's LocName value as
 * stored. With no connection string the tree stays empty. Any database error is swallowed, keeping
 * whatever items were added before it. The finally block closes the recordset and connection only
 * if they reached the open state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for SelectVariableName.xaml
    /// </summary>
    public partial class SelectVariableName : UserControl
    {
        public SelectVariableName()
        {
            InitializeComponent();

            ADODB.Connection conn = new ADODB.ConnectionClass();
            ADODB.Recordset rs = new ADODB.RecordsetClass();
            String strQuery = "";
            if (MainView.ConnectionStringRO == null)
                return;
            String strConn = MainView.ConnectionStringRO;

            try
            {
                conn.Open(strConn, "", "", -1);

                rs.CursorType = ADODB.CursorTypeEnum.adOpenStatic;
                rs.ActiveConnection = conn;
                rs.LockType = ADODB.LockTypeEnum.adLockReadOnly;
                strQuery = "Select [$id$],LocName from Variables";

                rs.Open(strQuery, Type.Missing, ADODB.CursorTypeEnum.adOpenUnspecified, ADODB.LockTypeEnum.adLockUnspecified, -1);
                TreeViewItem NewItem3;

                {
                    // Fields[1] is LocName, the second column of the query.
                    while (!rs.EOF)
                    {
                        NewItem3 = new TreeViewItem();
                        NewItem3.Header = rs.Fields[1].Value;
                        NewItem3.Tag = rs.Fields[1].Value;
                        TreeVars.Items.Add(NewItem3);
                        rs.MoveNext();

                    }
                }

            }
            catch (Exception e)
            {

            }
            finally
            {
                if (rs.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    rs.Close();
                if (conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    conn.Close();
            }
        }
        
    }
    
}
