/*
 * Hosts a Windows Forms SimpleTable grid inside this WPF panel and hands all table work to one
 * MasterSlaveTable controller. The constructor creates the controller, asks it for the grid and
 * places that grid in the host. Every public method then delegates to the same controller, so they
 * all read and write the grid it built.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using BraroFen;
using UIDataControlsInteractionWithController;

namespace DrawLib
{
    public partial class Table : UserControl
    {

        #region Members
        MasterSlaveTable m_ControllerMasterSlaveTable;

        #endregion Members

        #region C'tor

        public Table()
        {
            // Must run first: it creates TABLE_SlaveValues, which the grid is assigned to below.
            InitializeComponent();

            m_ControllerMasterSlaveTable = new MasterSlaveTable();
            SimpleTable m = m_ControllerMasterSlaveTable.Init_MasterSlave(false, false, false);
            this.TABLE_SlaveValues.Child = m;
        }

        #endregion C'tor



        #region funcs
        public void SetValues(List<double> masterSubs, List<double> slaveValues)
        {
            m_ControllerMasterSlaveTable.SetValues(masterSubs,slaveValues);
        }
        public void GetMasterSlaveFromTable(ref List<double> master, ref List<double> slave)
        {
            m_ControllerMasterSlaveTable.GetMasterSlaveFromTable(ref master, ref slave);
        }
        
        public void ClearTable()
        {
            m_ControllerMasterSlaveTable.ClearTable();
        }
        public int GetNumberOfRows()
        {
            return m_ControllerMasterSlaveTable.GetNumberOfRows();
        }

        public SimpleTable GetTable()
        {
            return m_ControllerMasterSlaveTable.GetTable();
        }
        

        #endregion func
    }
}
