/*
 * Backs the app's side menu. On construction it loads the signed-in user's name and user name from
 * the local database for display. It rebuilds a fixed three-entry menu each time the menu is
 * opened. Selecting an entry closes the menu and, for two of the three entries, pushes a page on
 * the master page's navigation stack. Logout deletes the stored user, drops the local database and
 * replaces the main page with a login page inside a navigation page. Navigation and logout both
 * run inside the base class's SingleRun.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using RiskAssessmentApp.Models;
using Xamarin.Forms;
using System.Windows.Input;
using System.ComponentModel.Design;
using RiskAssessmentApp.Views;
using RiskAssessmentApp.Services;
using System.Windows;
using Newtonsoft.Json;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace RiskAssessmentApp.ViewModels
{
    public class MasterPageViewModel : BaseViewModel
    {
        private ObservableCollection<MenuItems> menuItemsList;
        private MenuItems _selectedMenuItem;
        private bool isPresentedCustom;
        /// <summary>
        /// These defaults stay on screen until FetchUserDetails finds a matching local user.
        /// </summary>
        private string userFullName = "Guest User";
        private string designation = "Incident Reporter";

        public MasterPageViewModel(MasterDetailPage masterDetailPage) : base(masterDetailPage)
        {
            // FetchUserDetails is async void, so the constructor returns before the user data
            // arrives and the labels update later through property change notifications.
            FetchUserDetails();
        }


        #region Methods
        private async void FetchUserDetails()
        {
            var localUsers = await App.Database.GetUsersAsync();
            if (localUsers != null)
            {
                // Without a stored AccountID the default name and designation remain.
                if (Application.Current.Properties.ContainsKey("AccountID"))
                {
                    string accountId = Application.Current.Properties["AccountID"].ToString();
                    var loggedUser = localUsers.Where(x => x.AccountId == accountId).FirstOrDefault();
                    if (loggedUser == null)
                        return;
                    // When both names are null or empty the concatenation is " ", which counts as
                    // whitespace, so the default name is kept.
                    if (!string.IsNullOrWhiteSpace(loggedUser.FirstName + " " + loggedUser.LastName))
                    {
                        UserFullName = loggedUser.FirstName + " " + loggedUser.LastName;
                    }

                    if (!string.IsNullOrEmpty(loggedUser.UserName))
                    {
                        // The user name, not a job title, fills the Designation slot.
                        Designation = loggedUser.UserName;
                    }
                }
            }
        }
        #endregion

        #region ICommands

        public ICommand BindMenuItemsCommand
        {
            get
            {
                // Each read of the property builds a new Command around BindMenuItemsList.
                return new Command(BindMenuItemsList);
            }

        }

        public ICommand LogoutCommand
        {
            get
            {
                return new Command(LogoutCommandAction);
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<MenuItems> MenuItemsList
        {
            get { return menuItemsList; }
            set { SetProperty(ref menuItemsList, value); }
        }

        public MenuItems SelectedMenuItem
        {
            get
            {
                return _selectedMenuItem;
            }
            set
            {
                SetProperty(ref _selectedMenuItem, value);
                // Clearing the selection does not navigate. Any other assignment navigates, even
                // re-assigning the item already selected, because the result of SetProperty is not
                // checked.
                if (_selectedMenuItem == null)
                    return;
                SelectedMenuItemCommandAction(_selectedMenuItem);
            }
        }
        public string UserFullName
        {
            get
            {
                return userFullName;
            }
            set
            {
                SetProperty(ref userFullName, value);
            }
        }

        public string Designation
        {
            get
            {
                return designation;
            }
            set
            {
                SetProperty(ref designation, value);
            }
        }

        //Opens custom menu
        public bool IsPresentedCustom
        {
            get
            {
                return isPresentedCustom;
            }
            set
            {
                // Only opening the menu (true) rebuilds the entries; closing it leaves them as
                // they are.
                SetProperty(ref isPresentedCustom, value);
                if (value)
                    BindMenuItemsList();
            }
        }

        #endregion

        #region Private functions

        private void BindMenuItemsList()
        {
            try
            {
                if (MenuItemsList != null)
                {
                    // The old collection is emptied and then replaced by a new instance, so the
                    // setter raises a change for MenuItemsList.
                    MenuItemsList.Clear();
                }
                MenuItemsList = new ObservableCollection<MenuItems>
                {

                    new MenuItems() { Id = MenuItemTypeEnum.Dashboard, Title = "Dashboard", Icon="DashboardWhiteIcon.png" },
                    new MenuItems() { Id = MenuItemTypeEnum.Create_Risk_Assessment, Title = "Create a Risk Assessment", Icon = "CreateRiskIcon.png" },
                    new MenuItems() { Id = MenuItemTypeEnum.template_Manager, Title = "Template Manager", Icon = "TemplateWhiteIcon.png" },
                };
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }

        }

        /// <summary>
        /// The argument is cast with as, so anything that is not a MenuItems becomes null, and
        /// NavigateFromMenu then does nothing.
        /// </summary>
        private void SelectedMenuItemCommandAction(object item)
        {
            try
            {
                if (item == null)
                {
                    return;
                }

                MenuItems menuItem = item as MenuItems;
                NavigateFromMenu(menuItem);
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        private async void NavigateFromMenu(MenuItems menuItem)
        {
            try
            {
                if (menuItem != null)
                {
                    await SingleRun(async () =>
                    {
                        switch (menuItem.Id)
                        {
                            // Dashboard only closes the menu and pushes no page, leaving the
                            // current detail in place.
                            case MenuItemTypeEnum.Dashboard:
                                IsPresentedCustom = false;
                                OnPropertyChanged(nameof(IsPresentedCustom));
                                break;
                            case MenuItemTypeEnum.template_Manager:
                                IsPresentedCustom = false;
                                OnPropertyChanged(nameof(IsPresentedCustom));
                                // The menu is closed before the push, so the new page appears
                                // without the menu over it.
                                await m_MasterView.Navigation.PushAsync(new TemplateManagerList());
                                break;
                            case MenuItemTypeEnum.Create_Risk_Assessment:
                                IsPresentedCustom = false;
                                OnPropertyChanged(nameof(IsPresentedCustom));
                                await m_MasterView.Navigation.PushAsync(new CreateAssessmentPage(null));
                                break;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        private async void LogoutCommandAction()
        {
            // The loading indicator is shown before the try and hidden after the catch, so it
            // disappears whether logout succeeds or throws.
            UserDialogs.Instance.ShowLoading();
            try
            {
                await SingleRun(async () =>
                {
                    // The main page is replaced only after both database calls finish. If either
                    // throws, the catch logs the error and the app stays on the current page.
                    await App.Database.DeleteUserAsync();
                    await App.Database.DropDataBase();
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                });

            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
            UserDialogs.Instance.HideLoading();
        }
        #endregion
    }
}
