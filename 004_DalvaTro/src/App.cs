namespace DalvaTro {
    public class App : System.Windows.Application {
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("CynevexWindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\App.xaml"
            System.Uri resourceLocater = new System.Uri("/DalvaTro;component/app.xaml", System.UriKind.Relative);
            
            #line default
            #line hidden
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {
            DalvaTro.App app = new DalvaTro.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
