using System.Collections.ObjectModel;
using Calrito.Opc.Client.AddressSpaceModeler;
using Calrito.Opc.Client.Interfaces.ViewModel;
using Calrito.Opc.Client.Project;
using Calrito.Opc.Client.Properties;
using Calrito.Opc.Client.Services;
using Calrito.Opc.Client.Model;
using Calrito.Opc.Client.UIModel.MVVM;

namespace Calrito.Opc.Client.Model.Implementations
{
    /// <summary>
    /// The shell's view model: the project with its one session (on the simulated server of the OPC UA toolkit stand-in),
    /// the model designer as document and the property grid as tool.
    /// </summary>
    public class ShellViewModel : NotifyPropertyChangedObject, IShellViewModel
    {
        private AddressSpaceModelerViewModel modelDesigner;
        private PropertiesViewModel properties;
        private bool isModelDesignerButtonChecked;

        public IShell Shell { get; set; }
        public ObservableCollection<object> Tools { get; private set; }
        public ObservableCollection<object> Documents { get; private set; }
        public IProjectViewModel ProjectStructure { get; private set; }
        public LicenseManager LicenseManager { get; private set; }

        /// <summary>Whether the model designer is open (View menu); checking it opens the designer, unchecking closes it.</summary>
        public bool IsModelDesignerButtonChecked
        {
            get { return isModelDesignerButtonChecked; }
            set
            {
                if (isModelDesignerButtonChecked == value) return;
                isModelDesignerButtonChecked = value;
                OnPropertyChanged("IsModelDesignerButtonChecked");
                if (value) Shell.Open(modelDesigner, ViewsPaneLocation.Center, true);
                else Shell.Close(modelDesigner);
            }
        }

        public void Initialize()
        {
            LicenseManager = new LicenseManager();
            LicenseManager.Initialize();
            ProjectStructure = new ProjectViewModel(new SessionDisplayItem("opc.tcp://127.0.0.1:4840"));
            properties = new PropertiesViewModel { ShellViewModel = this };
            modelDesigner = new AddressSpaceModelerViewModel { ShellViewModel = this, SessionDisplayItem = ProjectStructure.SelectedSession };
            Tools = new ObservableCollection<object> { properties };
            Documents = new ObservableCollection<object> { modelDesigner };
        }

        /// <summary>Connects the session and joins the model designer to it and to the property grid, then shows it.</summary>
        public void PrepareShellForModelDesigner()
        {
            var session = ProjectStructure.SelectedSession;
            if (!session.IsSessionConnected) session.Connect();
            modelDesigner.Initialize();
            modelDesigner.ModelDesignerPropertyGrid.Properties = properties;
            ToggleModelDesignerSelectedNodeChanged(true);
            modelDesigner.SetIsAvailableStatus(session.ModelDesignerSettings != null);
            IsModelDesignerButtonChecked = true;
            Shell.ActivateAddressSpaceModeler();
        }

        /// <summary>The project closes unless it has changes the user keeps; the session is then disconnected.</summary>
        public bool CloseProject()
        {
            if (ProjectStructure.ProjectIsModified
                && !new DialogService().ShowMessageBoxQuestion("The project has changes that are not saved. Close it anyway?"))
                return false;
            ProjectStructure.SelectedSession.Disconnect();
            return true;
        }

        /// <summary>Before the default layout is loaded: every tool and document counts as open again.</summary>
        public void RestoreDocumentsAndTools()
        {
            isModelDesignerButtonChecked = true;
            OnPropertyChanged("IsModelDesignerButtonChecked");
        }

        /// <summary>A view was closed: the designer's menu check follows it, and the first document takes the focus.</summary>
        public void NotifyCloseViewFor(IViewModel viewModel)
        {
            if (viewModel == modelDesigner) IsModelDesignerButtonChecked = false;
            Shell.ActivateFirstDocument();
        }

        public void ViewsAreOpenPropertiesChanges()
        {
            OnPropertyChanged("IsModelDesignerButtonChecked");
        }

        /// <summary>With true the property grid follows the node selected in the model designer.</summary>
        public void ToggleModelDesignerSelectedNodeChanged(bool value)
        {
            modelDesigner.SelectedNodeChanged -= properties.ShowNode;
            if (value) modelDesigner.SelectedNodeChanged += properties.ShowNode;
        }
    }
}

namespace Calrito.Opc.Client.Project
{
    /// <summary>The project: its session and whether it changed.</summary>
    public class ProjectViewModel : BaseViewModel, IProjectViewModel
    {
        public ProjectViewModel(SessionDisplayItem session)
        {
            Name = "Project";
            Title = "Project";
            SelectedSession = session;
        }

        public SessionDisplayItem SelectedSession { get; private set; }
        public bool ProjectIsModified { get; set; }
        public string ActiveWindowTitle { get; set; }
    }
}
