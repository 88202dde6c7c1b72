using System.Windows;
using System.Windows.Controls;

namespace StaticTablePlugin
{
    /// <summary>
    /// Interaction logic for GUIWindow.xaml
    /// </summary>
    internal partial class GUIWindow : UserControl
    {
        //******************************************************************
        // Data
        //******************************************************************
        /// <summary>
        /// Reference to a plugin
        /// </summary>
        StaticTablePlugin _titlePlugin;

        /// <summary>
        /// Number of players
        /// </summary>
        int _playerCnt;

        /// <summary>
        /// Preview page size
        /// </summary>
        int _pageSize;

        /// <summary>
        /// Pages number
        /// </summary>
        int _pageCnt;

        /// <summary>
        /// Current page
        /// </summary>
        int _pageCur;

        /// <summary>
        /// From-selected page
        /// </summary>
        int _pageFrom;

        /// <summary>
        /// To-selected page
        /// </summary>
        int _pageTo;

        /// <summary>
        /// Constructor
        /// This constructor creates window based on a xaml-resource.
        /// </summary>
        /// <param name="titlePlugin"> Reference to a plugin </param>
        public GUIWindow(StaticTablePlugin titlePlugin)
        {
            InitializeComponent();

            _titlePlugin = titlePlugin;

            // Until Init is called, every button stays disabled and the labels stay blank.
            Deinit();
        }
        //******************************************************************
        // Methods
        //******************************************************************
        //////////////////////////////////////////////////////////////////////
        // Public
        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Initializing
        /// Must be called before the first 'Start'.
        /// </summary>
        /// <param name="playerCnt"> Player number </param>
        /// <param name="pageSize"> 
        /// Page size. Maximum players displaed in one preview page
        /// </param>
        public void Init(int playerCnt, int pageSize)
        {
            _playerCnt = playerCnt;
            _pageSize = pageSize;
            // Ceiling division: 25 players with a page size of 10 gives 3 pages. A page size of 0
            // throws DivideByZeroException, and 0 players gives 0 pages with _pageTo == -1.
            _pageCnt = (playerCnt + pageSize - 1) / pageSize;
            _pageFrom = _pageCur = 0;
            // By default every page is selected, from the first to the last.
            _pageTo = _pageCnt - 1;

            txtPage.Text = string.Format("{0}", _pageCur + 1);
            txtFrom.Text = string.Format("{0}", _pageFrom + 1);
            txtTo.Text = string.Format("{0}", _pageTo + 1);

            btnHome.IsEnabled = true;
            btnPrev.IsEnabled = true;
            btnNext.IsEnabled = true;
            btnEnd.IsEnabled = true;
            btnFrom.IsEnabled = true;
            btnTo.IsEnabled = true;
            btnSelect.IsEnabled = true;

            // SelectPreview skips the page it is already on, so Init has to show page 0 itself.
            _titlePlugin.ShowPreviewPage(_pageCur * _pageSize);
        }

        /// <summary>
        /// Start PreviewW window processing
        /// </summary>
        /// <param name="firstPlayerIndex"> first player index</param>
        /// <param name="afterLastPlayerIndex"> after last player index </param>
        public void Start(out int firstPlayerIndex, out int afterLastPlayerIndex)
        {
            // Does the same range computation as btnSelect_Click, but returns the range instead of
            // passing it to the plugin.
            if (_pageTo < _pageFrom)
            {
                // We can ever happen in preview mode, before selecting the 'From' and the 'To' pages.
                // This state means inverted diaposon which must be 'From..From'
                _pageTo = _pageFrom;
            }

            firstPlayerIndex = _pageFrom * _pageSize;
            // The range is half-open. With pages 1..2, page size 10 and 25 players, it is 10..30,
            // clipped to 10..25. With 0 players it collapses to 0..0.
            afterLastPlayerIndex = (_pageTo + 1) * _pageSize;
            if (afterLastPlayerIndex > _playerCnt)
            {
                afterLastPlayerIndex = _playerCnt;
            }

            // Keeps the From/To labels visible while disabling navigation. Only Init enables the
            // buttons again.
            Deinit(false);
        }

        /// <summary>
        /// Deinitialize procedure
        /// </summary>
        /// <param name="all"> Firml complete deinit </param>
        public void Deinit(bool all = true)
        {
            if (all)
            {
                txtPage.Text = " ";
                txtFrom.Text = " ";
                txtTo.Text = " ";
            }
            btnHome.IsEnabled = false;
            btnPrev.IsEnabled = false;
            btnNext.IsEnabled = false;
            btnEnd.IsEnabled = false;
            btnFrom.IsEnabled = false;
            btnTo.IsEnabled = false;
            btnSelect.IsEnabled = false;
        }

        //////////////////////////////////////////////////////////////////////
        // Private
        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Select preview page
        /// </summary>
        /// <param name="index"></param>
        private void SelectPreview(int index)
        {
            // Choosing the current page again does nothing, so Home on the first page does not
            // redraw the preview.
            if (_pageCur != index)
            {
                _pageCur = index;
                txtPage.Text = string.Format("{0}", index + 1);
                // The plugin receives the index of the first player on the page, not the page
                // number.
                _titlePlugin?.ShowPreviewPage(index * _pageSize);
            }
        }

        /// <summary>
        /// Button 'Go to the beginning of the events list'
        /// </summary>
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            SelectPreview(0);
        }

        /// <summary>
        /// Button 'Go to the end of the events list'
        /// </summary>
        private void btnEnd_Click(object sender, RoutedEventArgs e)
        {
            // Last page index. It is only valid while at least one page exists.
            SelectPreview(_pageCnt - 1);
        }

        /// <summary>
        /// Preview one page previous
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (_pageCur > 0)
            {
                SelectPreview(_pageCur - 1);
            }
        }

        /// <summary>
        /// Preview one page next
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if ((_pageCur + 1) < _pageCnt)
            {
                SelectPreview(_pageCur + 1);
            }
        }

        /// <summary>
        /// Button 'Select 'From''
        /// </summary>
        private void btnFrom_Click(object sender, RoutedEventArgs e)
        {
            // From and To are set independently, so To may end up before From. That case is
            // collapsed to From..From at selection time.
            _pageFrom = _pageCur;
            txtFrom.Text = string.Format("{0}", _pageFrom + 1);
        }

        /// <summary>
        /// Button 'Select 'To''
        /// </summary>
        private void btnTo_Click(object sender, RoutedEventArgs e)
        {
            _pageTo = _pageCur;
            txtTo.Text = string.Format("{0}", _pageTo + 1);
        }

        /// <summary>
        /// Button 'Select'
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // We can ever happen in preview mode, before selecting the 'From' and the 'To' pages.
            // This state means inverted diaposon which must be 'From..From'
            if (_pageTo < _pageFrom)
            {
                _pageTo = _pageFrom;
            }

            int firstPlayerIndex = _pageFrom * _pageSize;
            int afterLastPlayerIndex = (_pageTo + 1) * _pageSize;
            if (afterLastPlayerIndex > _playerCnt)
            {
                afterLastPlayerIndex = _playerCnt;
            }

            // Passes the half-open player range [first, afterLast).
            _titlePlugin?.SelectPlayers(firstPlayerIndex, afterLastPlayerIndex);
            // Labels keep showing the chosen range. Navigation stays disabled until the next Init.
            Deinit(false);
        }
    }
}
