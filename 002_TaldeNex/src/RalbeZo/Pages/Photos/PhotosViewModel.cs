/*
 * Backs a photo viewer page: once the root model supplies the photo list, a selected index drives
 * the shown title and description. Previous and next commands move that index with wrap-around, a
 * tap toggles the details pane and broadcasts its visibility, and a save command stores the shown
 * image element through the media library service. The index is written to saved state on
 * deactivation and read back on activation.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.Services;
using System.Windows.Input;
using System.Linq.Expressions;
using Ninject;
using System.Windows;
using TaldeNex.RalbeZo.ItemViewMoels;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;


namespace TaldeNex.RalbeZo.Pages.Photos {
    public class PhotosViewModel : VViewModelBase, IShareableOnSocialNetworks {
        List<PhotoItemViewModel> _photos;
        string _currentTitle;
        string _currentDescription;
        int _selectedPhotoIndex = 0;
        bool _isDetailsVisible;
        bool _isLoadingPicture;

        /// <summary>
        /// Filled by Ninject property injection, so these are not set inside the constructor; they
        /// are used only from the save command.
        /// </summary>
        [Inject]
        public IMediaLibraryService MediaLibraryService { get; set; }
        [Inject]
        public IDialogService DialogService { get; set; }

        public PhotosViewModel() {
            // Until OnRootModelAvailable runs, Photos is null and index changes leave the title
            // and description untouched.
            this.WithRootModel( OnRootModelAvailable );
        }

        private void OnRootModelAvailable( RootModel root ) {
            Photos = root.Photos;
            // Needed because an index set before Photos arrived skipped the title and description
            // update.
            OnSelectedPhotoIndexChanged( );
        }


        public List<PhotoItemViewModel> Photos {
            get { return _photos; }
            set {
                _photos = value;
                RaisePropertyChanged( ( ) => Photos );
            }
        }
        public string CurrentTitle {
            get { return _currentTitle; }
            set {
                _currentTitle = value;
                RaisePropertyChanged( ()=>CurrentTitle );
            }
        }

        public string CurrentDescription {
            get { return _currentDescription; }
            set {
                _currentDescription = value;
                RaisePropertyChanged( ( ) => CurrentDescription );
            }
        }
        public int SelectedPhotoIndex {
            get { return _selectedPhotoIndex; }
            set {
                _selectedPhotoIndex = value;
                RaisePropertyChanged( ( ) => SelectedPhotoIndex );
                // Every assignment, from the commands or from restored state, refreshes
                // CurrentTitle and CurrentDescription; the value is used as a Photos index without
                // a range check.
                OnSelectedPhotoIndexChanged( );
            }
        }

        /// <summary>
        /// Copies the selected entry's title and description into their bound properties, and does
        /// nothing while Photos is null.
        /// </summary>
        private void OnSelectedPhotoIndexChanged() {
            if ( Photos == null )
                return;
            CurrentTitle = Photos[ SelectedPhotoIndex ].Title;
            CurrentDescription = Photos[ SelectedPhotoIndex ].Description;
        }

        public bool IsDetailsVisible {
            get { return _isDetailsVisible; }
            set {
                _isDetailsVisible = value;
                // The new value also goes to RaisePropertyChangedAndUpdateVSM, and the message
                // lets other listeners react to the pane opening or closing.
                RaisePropertyChangedAndUpdateVSM( ( ) => IsDetailsVisible, value );
                MessengerInstance.Send( new PhotosDetailsPaneVisiblityChangedMessage( value ) );
            }
        }
        

        public ICommand PhotoPageTap {
            // Each get builds a new RelayCommand that flips the current details visibility.
            get { return new RelayCommand( ( ) => {
                IsDetailsVisible = !IsDetailsVisible;
            } ); }
        }

        public ICommand PreviousAppBarButtonClick {
            get {
                return new RelayCommand( ( ) => {
                    // Wraps backwards: with 5 photos, index 0 becomes 4 and index 3 becomes 2.
                    SelectedPhotoIndex = SelectedPhotoIndex-1 < 0 ? Photos.Count - 1 : SelectedPhotoIndex - 1;
                } );
            }
        }

        public ICommand NextAppBarButtonClick {
            get {
                return new RelayCommand( () => {
                    // Wraps forwards: with 5 photos, index 4 becomes 0 and index 1 becomes 2.
                    SelectedPhotoIndex = SelectedPhotoIndex+1 >= Photos.Count ? 0 : SelectedPhotoIndex + 1;
                } );
            }
        }

        public ICommand SavePictureLocally {
            get {
                // The command parameter is the element whose picture is saved under the current
                // title; the message box follows once SavePictureOf returns.
                return new RelayCommand<FrameworkElement>( ( FrameworkElement img )=> {
                    MediaLibraryService.SavePictureOf( img, CurrentTitle);

                    DialogService.ShowMessageBox( "This picture was saved to your Windows Phone 7 pictures hub.", "Hooray!", MessageBoxButton.OK );
                } );
            }
        }

        
        /// <summary>
        /// Link, Title and Content read straight from the selected entry, not from the cached title
        /// and description fields.
        /// </summary>
        public Uri Link {
            get { return Photos[ SelectedPhotoIndex ].Link; }
        }

        public string Title {
            get { return Photos[ SelectedPhotoIndex ].Title; }
        }

        public string Content {
            get { return Photos[ SelectedPhotoIndex ].Description; }
        }

        protected override void CheckOnApplicationActivated() {
            base.CheckOnApplicationActivated();
            // Restores only while the index is still 0, so an index already changed in this
            // session is kept; the key must match the one written on deactivation.
            if ( SelectedPhotoIndex == 0 && CanReadStateForProperty( "PhotosViewModel.SelectedPhotoIndex" ) ) {
                SelectedPhotoIndex = ReadStateForProperty<int>( "PhotosViewModel.SelectedPhotoIndex" );
            }
        }

        protected override void OnApplicationDeactivated(ApplicationDeactivatedMessage obj)
        {
            base.OnApplicationDeactivated(obj);
            // Saved under the same key that CheckOnApplicationActivated reads back.
            WriteStateForProperty( "PhotosViewModel.SelectedPhotoIndex", SelectedPhotoIndex );
        }

        public bool IsLoadingPicture {
            get { return _isLoadingPicture; }
            set {
                _isLoadingPicture = value;
                RaisePropertyChangedAndUpdateVSM( () => IsLoadingPicture, value );
            }
        }

        /// <summary>
        /// ImageLoading sets IsLoadingPicture true and ImageLoaded sets it false, each through a
        /// new command on every get.
        /// </summary>
        public ICommand ImageLoaded {
            get { return new RelayCommand( ( ) => IsLoadingPicture = false ); }
        }
        public ICommand ImageLoading {
            get { return new RelayCommand( ( ) => IsLoadingPicture = true ); }
        }
    }
}
