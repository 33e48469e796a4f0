namespace TalviTra {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using GalviRiaCLI;
    using TalviTra;
    using TalviTra.Resources.Controls.CButton;
    
    
    /// <summary>
    /// ShareBarWindow
    /// </summary>
    public partial class ShareBarWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.Grid addonPanel;
        
        internal System.Windows.Controls.Border Part_Left;
        
        internal System.Windows.Controls.TextBlock roomidText;
        
        internal System.Windows.Controls.Button stopBtn;
        
        internal System.Windows.Controls.ItemsControl barPanel;
        
        internal TalviTra.Resources.Controls.CButton.StateButton btn_audio_toggle;
        
        internal TalviTra.Resources.Controls.CButton.StateButton btn_cam_toggle;
        
        internal TalviTra.Resources.Controls.CButton.StateButton btn_toggle_user_window;
        
        internal TalviTra.Resources.Controls.CButton.StateButton btn_toggle_chat_wiindow;
        
        internal TalviTra.Resources.Controls.CButton.StateButton btn_toggle_live;
        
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
            System.Uri resourceLocater = new System.Uri("/GalviRia;component/sharebarwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\newWindow\ShareBarWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Generated code.")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 7 "..\..\..\newWindow\ShareBarWindow.xaml"
            ((TalviTra.ShareBarWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line default
            #line hidden
            
            #line 7 "..\..\..\newWindow\ShareBarWindow.xaml"
            ((TalviTra.ShareBarWindow)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.Window_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 2:
            this.addonPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.Part_Left = ((System.Windows.Controls.Border)(target));
            
            #line 126 "..\..\..\newWindow\ShareBarWindow.xaml"
            this.Part_Left.MouseEnter += new System.Windows.Input.MouseEventHandler(this.ShareFloatingWindow_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 4:
            this.roomidText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.stopBtn = ((System.Windows.Controls.Button)(target));
            
            #line 137 "..\..\..\newWindow\ShareBarWindow.xaml"
            this.stopBtn.Click += new System.Windows.RoutedEventHandler(this.StopBtn_Click);
            
            #line default
            #line hidden
            return;
            case 6:
            this.barPanel = ((System.Windows.Controls.ItemsControl)(target));
            
            #line 150 "..\..\..\newWindow\ShareBarWindow.xaml"
            this.barPanel.MouseEnter += new System.Windows.Input.MouseEventHandler(this.ShareFloatingWindow_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 7:
            this.btn_audio_toggle = ((TalviTra.Resources.Controls.CButton.StateButton)(target));
            return;
            case 8:
            this.btn_cam_toggle = ((TalviTra.Resources.Controls.CButton.StateButton)(target));
            return;
            case 9:
            this.btn_toggle_user_window = ((TalviTra.Resources.Controls.CButton.StateButton)(target));
            return;
            case 10:
            this.btn_toggle_chat_wiindow = ((TalviTra.Resources.Controls.CButton.StateButton)(target));
            return;
            case 11:
            this.btn_toggle_live = ((TalviTra.Resources.Controls.CButton.StateButton)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
    }
}
