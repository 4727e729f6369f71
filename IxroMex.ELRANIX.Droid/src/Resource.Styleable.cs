/*
 * Gives the partial Resource class a nested Styleable class with one static int array per
 * styleable name. The fields are declared here with no initialiser, so each starts out null and
 * only holds values once something assigns it.
 */
namespace IxroMex.ELRANIX.Droid
{
    public partial class Resource
    {
        /// <summary>
        /// Declares the attribute arrays that Resource.designer.cs fills in its static constructor.
        /// </summary>
        public partial class Styleable
        {
            /// <summary>
            /// One declaration covers every name, so they all share the type int[] and none is
            /// readonly. Reading an element before the arrays are assigned throws a
            /// NullReferenceException, so anything that reads these arrays has to run after they
            /// are filled. The names keep their underscore forms, such as CoordinatorLayout_Layout,
            /// as they stand.
            /// </summary>
            public static int[]
                ActionBar, ActionBarLayout, ActionMenuItemView, ActionMenuView, ActionMode,
                ActivityChooserView, AlertDialog, AnimatedStateListDrawableCompat,
                AnimatedStateListDrawableItem, AnimatedStateListDrawableTransition, AppBarLayout,
                AppBarLayoutStates, AppBarLayout_Layout, AppCompatImageView, AppCompatSeekBar,
                AppCompatTextHelper, AppCompatTextView, AppCompatTheme, BottomAppBar,
                BottomNavigationView, BottomSheetBehavior_Layout, ButtonBarLayout, CardView, Chip,
                ChipGroup, CollapsingToolbarLayout, CollapsingToolbarLayout_Layout,
                ColorStateListItem, CompoundButton, CoordinatorLayout, CoordinatorLayout_Layout,
                DesignTheme, DrawableStates, DrawerArrowToggle, FloatingActionButton,
                FloatingActionButton_Behavior_Layout, FlowLayout, FontFamily, FontFamilyFont,
                ForegroundLinearLayout, GenericDraweeHierarchy, GradientColor, GradientColorItem,
                LinearLayoutCompat, LinearLayoutCompat_Layout, ListPopupWindow, LoadingImageView,
                MapAttrs, MaterialButton, MaterialCardView, MaterialComponentsTheme,
                MediaRouteButton, MenuGroup, MenuItem, MenuView, NavigationView, PopupWindow,
                PopupWindowBackgroundState, ProgressWheel, RecycleListView, RecyclerView,
                ScrimInsetsFrameLayout, ScrollingViewBehavior_Layout, SearchView, SfBusyIndicator,
                SfCheckBox, SfImageEditor, SfRangeSlider, SfSegmentedControl, SignInButton,
                SimpleDraweeView, Snackbar, SnackbarLayout, Spinner, StateListDrawable,
                StateListDrawableItem, SwitchCompat, TabItem, TabLayout, TextAppearance,
                TextInputLayout, ThemeEnforcement, Toolbar, View, ViewBackgroundHelper,
                ViewStubCompat;
        }
    }
}
