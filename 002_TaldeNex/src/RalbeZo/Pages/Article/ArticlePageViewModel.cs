using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Command;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Ninject;
using TaldeNex.Neurons.Framework;
using TaldeNex.RalbeZo.ItemViewMoels;

namespace TaldeNex.RalbeZo.Pages.Article
{
    /// <summary>
    /// Shows one article and reads it aloud, paragraph by paragraph. The phone has no speech
    /// engine, so each paragraph is spoken by a web text-to-speech service as WAV.
    /// </summary>
    public class ArticlePageViewModel : VViewModelBase
    {
        private const string TextToSpeechUrl =
            "http://api.microsofttranslator.com/V2/Http.svc/Speak?appId=YOUR_TTS_APP_ID&language=en&format=audio/wav&text=";

        private int _paragraphIndex;
        private bool _isSpeaking;
        /// <summary>Changes at each pause, so a paragraph that was still coming is not played.</summary>
        private int _speech;
        private SoundEffectInstance _playing;

        [Inject]
        public IWebRequestMaker WebRequestMaker { get; set; }

        [Inject]
        public IDialogService DialogService { get; set; }

        public ArticleItemViewModel RealData
        {
            get { return (ArticleItemViewModel)Data; }
        }

        /// <summary>
        /// A new article starts from its first paragraph, and any reading stops.
        /// </summary>
        public override void OnDataSet()
        {
            Stop();
            _paragraphIndex = 0;
        }

        /// <summary>
        /// Reads on from the paragraph where it stopped.
        /// </summary>
        public ICommand StartTextToSpeech
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (_isSpeaking || RealData == null) return;
                    _isSpeaking = true;
                    MessengerInstance.Send(new ArticleTextToSpeechStartedOrPause(true));
                    SpeakCurrentParagraph();
                });
            }
        }

        public ICommand PauseTextToSpeech
        {
            get { return new RelayCommand(Stop); }
        }

        /// <summary>
        /// Leaving the page (Back, another page, switching away) stops the reading; Play reads on
        /// from the paragraph where it stopped.
        /// </summary>
        public override void OnNavigatedFrom(NavigationEventArgs navigationEventArgs)
        {
            Stop();
        }

        private void SpeakCurrentParagraph()
        {
            var paragraphs = RealData.Paragraphs;
            if (_paragraphIndex >= paragraphs.Length)
            {
                // The end of the article: the next start reads it again from the top.
                _paragraphIndex = 0;
                Stop();
                return;
            }
            var speech = _speech;
            var paragraph = paragraphs[_paragraphIndex];
            WebRequestMaker.StartWithCredentialsAndTimeout(TextToSpeechUrl + Uri.EscapeDataString(paragraph), TimeSpan.FromSeconds(30),
                stream => BeginInvokeOnUIThread(() => OnSpeechArrived(stream, paragraph, speech)),
                () => BeginInvokeOnUIThread(() => OnSpeechFailed(speech)));
        }

        private void OnSpeechArrived(Stream stream, string paragraph, int speech)
        {
            if (speech != _speech) return;
            SoundEffect sound;
            try
            {
                sound = SoundEffect.FromStream(stream);
            }
            catch (Exception)
            {
                OnSpeechFailed(speech);
                return;
            }
            MessengerInstance.Send(new ArticleFocusOnParagraphMessage(paragraph));
            // XNA's sounds play only once its dispatcher has been pumped, which a start from the cache skips.
            FrameworkDispatcher.Update();
            _playing = sound.CreateInstance();
            _playing.Play();
            DispatcherTimerHelper.On(sound.Duration, () =>
            {
                if (speech != _speech) return;
                _paragraphIndex++;
                SpeakCurrentParagraph();
            });
        }

        private void OnSpeechFailed(int speech)
        {
            if (speech != _speech) return;
            Stop();
            DialogService.ShowMessageBox("We couldn't read this article aloud. Please try again later.", "We're sorry", MessageBoxButton.OK);
        }

        private void Stop()
        {
            _speech++;
            if (_playing != null) _playing.Stop();
            _playing = null;
            if (!_isSpeaking) return;
            _isSpeaking = false;
            MessengerInstance.Send(new ArticleTextToSpeechStartedOrPause(false));
        }

        protected override bool IsAutomaticallyTombstoneAndRestoreViewModel
        {
            get { return true; }
        }

        protected override Type AutomaticallyTombstoneAndRestoreViewModelType
        {
            get { return typeof(ArticleItemViewModel); }
        }
    }
}
