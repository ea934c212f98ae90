namespace DalvaTro.Properties {
    internal sealed partial class DalvaTro_Strings {
        public DalvaTro_Strings() {
        }

        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e) {
        }

        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
        }
    }
}
