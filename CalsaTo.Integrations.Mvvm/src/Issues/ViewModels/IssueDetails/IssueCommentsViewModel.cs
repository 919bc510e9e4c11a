/*
 * Backs the comments tab of an issue's details. It loads the issue's comments through the API
 * service, orders them newest first and turns each into a display item whose title holds the
 * author's name and local date. It also checks the text typed into the comment box and posts it.
 * Posting clears the box, sends the comment, then asks the base class to refresh. Editing is
 * allowed only when the issue permits comments and no load is running.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.Base;
using CalsaTo.Integrations.Mvvm.Properties;
using Prism.Commands;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails
{
    public class IssueCommentsViewModel : IssueDetailsBaseViewModel
    {
        private readonly IBimApiService _bimApiService;
        private readonly Analytics _analytics;
        private readonly IAppSettings _appSettings;
        private readonly ICommonProjectDataService _commonProjectDataService;
        /// <summary>
        /// Used when the resource value does not parse as an integer; for example, a resource of
        /// "abc" gives a limit of 255.
        /// </summary>
        private const int IssueCommentsMaxLengthFallback = 255;
        private bool _isCommentEditingEnabled;
        private ObservableCollection<CommentItemViewModel> _comments = new ObservableCollection<CommentItemViewModel>();
        private string _commentText;
        private bool _isWarningTextVisible;
        private int _maxCommentLength;
        private bool _canPost;
        
        public IssueCommentsViewModel(IBimApiService bimApiService, Analytics analytics, IApplicationLoggingService logger, IAppSettings appSettings, ICommonProjectDataService commonProjectDataService) 
            : base(logger, Resources.IssueCommentsTabText)
        {
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _commonProjectDataService = commonProjectDataService ?? throw new ArgumentNullException(nameof(commonProjectDataService));
            _analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            // The limit only decides when the warning shows; nothing in this class cuts the text
            // short.
            MaxCommentLength = int.TryParse(Resources.IssueCommentsMaxLength, out var maxCommentLength) 
                ? maxCommentLength 
                : IssueCommentsMaxLengthFallback;
        }

        public ObservableCollection<CommentItemViewModel> Comments
        {
            get => _comments;
            private set => SetProperty(ref _comments, value);
        }

        public bool CanPost
        {
            get => _canPost;
            private set => SetProperty(ref _canPost, value);
        }
        
        public string CommentText
        {
            get => _commentText;
            set
            {
                SetProperty(ref _commentText, value);
                ValidateCommentText();
            }
        }

        public bool IsWarningTextVisible
        {
            get => _isWarningTextVisible;
            private set => SetProperty(ref _isWarningTextVisible, value);
        }

        public bool IsCommentEditingEnabled
        {
            // During a load this reads false even when the stored flag is true, so the box locks
            // without the flag being changed.
            get => _isCommentEditingEnabled && !IsLoading;
            set => SetProperty(ref _isCommentEditingEnabled, value);
        }

        public int MaxCommentLength
        {
            get => _maxCommentLength;
            set => SetProperty(ref _maxCommentLength, value);
        }

        /// <summary>
        /// Each read builds a new command. The observed properties make it re-check whether it can
        /// run: not loading, non-blank text, and the issue allows comments.
        /// </summary>
        public DelegateCommand PostCommentCommand =>
            new DelegateCommand(PostCommentAsync, () => !IsLoading && CanPost && IssueViewModel.CanAddComment)
                .ObservesProperty(() => CanPost)
                .ObservesProperty(() => IssueViewModel.CanAddComment)
                .ObservesProperty(() => IsLoading);

        protected override async Task OnRefreshData(CancellationToken cancellationToken)
        {
            // Set before the request, so the box matches the issue's permission even if the
            // request then fails.
            IsCommentEditingEnabled = IssueViewModel.CanAddComment;
            var comments = await _bimApiService.GetComments(_appSettings.SelectedProjectId, IssueViewModel.IssueId, cancellationToken);
            // A null result returns early and keeps the comments already shown.
            if(comments == null)
                return;
            // The Select is lazy; FormatCommentTitle runs for each comment only when the
            // collection below is built.
            var commentsViewModel = comments
                .OrderByDescending(x => x.CreatedOn)
                .Select(i => new CommentItemViewModel
                {
                    Comment = i.Text,
                    Title = FormatCommentTitle(i)
                });
            Comments = new ObservableCollection<CommentItemViewModel>(commentsViewModel);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            // IsCommentEditingEnabled depends on IsLoading, so bindings must hear of it whenever
            // IsLoading changes.
            if (args.PropertyName == nameof(IsLoading))
                RaisePropertyChanged(nameof(IsCommentEditingEnabled));
        }

        /// <summary>
        /// As an async void handler, it catches every exception itself and logs it.
        /// </summary>
        private async void PostCommentAsync()
        {
            // The text is copied before the box is cleared, so the value posted is the one the
            // user typed, and a failed post can give it back.
            var comment = CommentText;
            // Tells a failed post from a failed refresh after it. Once the server has the comment,
            // the text is not put back, so it cannot be posted twice.
            var posted = false;
            try
            {
                IsCommentEditingEnabled = false;
                // Emptying the box runs ValidateCommentText, which adds the empty-comment error.
                // The next line removes it so a fresh box shows no error.
                CommentText = string.Empty;
                ClearErrors(nameof(CommentText));
                var newComment = new AddCommentDto { comment = comment };
                _analytics.RaiseCommentsClickedPostComment();
                await _bimApiService.AddComment(_appSettings.SelectedProjectId, IssueViewModel.IssueId, newComment, CancellationToken.None);
                posted = true;
                await Refresh(CancellationToken.None);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                // A comment that did not reach the server goes back into the box, so it is not
                // lost and can be posted again.
                if (!posted)
                {
                    CommentText = comment;
                }
            }
            finally
            {
                // Editing is turned back on whether the post succeeded or not, without re-checking
                // the issue's permission.
                IsCommentEditingEnabled = true;
            }
        }

        private string FormatCommentTitle(CommentDto commentDto)
        {
            if (commentDto == null) throw new ArgumentNullException(nameof(commentDto));
            // The author is looked up by the comment's creator id, and that user's first and last
            // names go into the title.
            var userInfo = _commonProjectDataService.GetUser(commentDto.CreatedBy.calvarixUserId);
            // CreatedOn is shifted to local time before formatting, so the date matches the user's
            // clock.
            var date = string.Format(Resources.DateFormatMMMMddCommayyyy, commentDto.CreatedOn.ToLocalTime());
            return string.Format(Resources.CommentPerformedInfoText, userInfo.userFirstName, userInfo.userLastName, date);
        }
        
        private void ValidateCommentText()
        {
            // Errors are cleared first, so only the error for the current text remains.
            ClearErrors(nameof(CommentText));
            
            // Null, empty or whitespace-only text, such as "   ", disables posting.
            CanPost = !string.IsNullOrWhiteSpace(CommentText);
            if (!CanPost)
            {
                AddError(nameof(CommentText), Resources.EnterCommentErrorMessage);
            }

            // The warning shows at the limit, not just past it: with 255, text of exactly 255
            // characters shows it. For null text the comparison is false.
            IsWarningTextVisible = CommentText?.Length >= MaxCommentLength;
        }
    }
}
