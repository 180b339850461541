/*
 * Lets the user paint freehand strokes, or erase them, on an overlay bitmap laid over a photo or
 * white background, for a front side and an optional back side. The user also picks a tap action
 * for the tile, then saves the design to isolated storage and pins a Start tile. Navigation query
 * values name stored files, which are used to rebuild an earlier design. The photo streams kept in
 * m_stream and m_bstream are re-encoded by save. m_CanvasShowing and m_wbCurrent always change
 * together on a flip, so every drawing, clear and preview call works on the visible side.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace Tile_Painter
{
    public partial class Designer : PhoneApplicationPage
    {
        /// <summary>
        /// Drawing mode read by the tap and drag handlers; None matches neither branch, so taps and
        /// drags then draw nothing.
        /// </summary>
        enum Tool
        {
            None = 0,
            PaintBrush = 1,
            Eraser = 2,
        }

        private Tool m_currentTool = Tool.PaintBrush;

        /// <summary>
        /// Overlay bitmaps holding the strokes for the front and back sides; they are shown by
        /// m_MainImage and m_BackImage and saved as the fTop and bTop files.
        /// </summary>
        WriteableBitmap m_wb, m_wbBack;
        Canvas m_CanvasShowing;
        private Color m_currentColor = Colors.Blue;
        /// <summary>
        /// Whichever of m_wb or m_wbBack belongs to the side in m_CanvasShowing; DrawPoint and
        /// Clear act on it.
        /// </summary>
        WriteableBitmap m_wbCurrent;

        /// <summary>
        /// True once a back side exists, from a flip or from a reloaded back file; save and pin
        /// write back files and tile images only when it is set, and nothing here resets it to
        /// false.
        /// </summary>
        bool m_BackClicked;

        PhotoChooserTask m_pct;
        PhoneNumberChooserTask m_nct;
        EmailAddressChooserTask m_ect;

        /// <summary>
        /// Brush diameter in pixels; DrawPoint uses half of it as the radius, and DrawLine steps by
        /// that same half, so with 20 the dots are 10 pixels apart and overlap.
        /// </summary>
        int g_diameter = 20;
        Color g_color;

        private string m_action = "defaultA";
        private string m_actionData = "";
        /// <summary>
        /// False until Loaded has restored the saved action, which lets action_Checked tell that
        /// restore from a user choice; while false it keeps m_actionData and opens no chooser.
        /// </summary>
        bool m_isLoadComplete;

        /// <summary>
        /// Set before a chooser is shown and cleared in its Completed handler, so a second tap
        /// cannot call Show while a chooser is still open.
        /// </summary>
        bool chooserStarted;

        /// <summary>
        /// Encoded photo bytes behind the front and back backgrounds, kept so save can decode them
        /// again and write f.jpg and b.jpg; an empty stream means that side has no photo.
        /// </summary>
        Stream m_stream, m_bstream;

        public Designer()
        {
            InitializeComponent();

            Init();
        }

        /// <summary>
        /// Reads a whole isolated-storage file into memory and decodes it as an image, returning
        /// null for an empty file instead of decoding it. The flags decide whether the in-memory
        /// copy replaces m_stream or m_bstream, so a later save re-encodes the loaded photo; with
        /// both false the stream is only used here. Opening a file that does not exist throws.
        /// </summary>
        private BitmapImage getBitmap(string fileName, bool frontStream, bool backStream)
        {
            byte[] photoAsBytes;

            #region open file
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream f = store.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                {
                    photoAsBytes = new byte[f.Length];
                    f.Read(photoAsBytes, 0, photoAsBytes.Length);
                    f.Close();
                }
            }
            #endregion

            #region create bitmap
            MemoryStream photoStream = new MemoryStream(photoAsBytes);
            BitmapImage retVal = null;

            // A zero-length file is what save writes for a side with no photo, so it yields null
            // rather than a decode error.
            if (photoStream.Length != 0)
            {
                retVal = new BitmapImage();
                retVal.SetSource(photoStream);
            }

            // The stream decoded above is kept as is; save rewinds it to position 0 before
            // decoding it again.
            if (frontStream)
                m_stream = photoStream;
            else if (backStream)
                m_bstream = photoStream;

            return retVal;
            #endregion
        }

        /// <summary>
        /// Rebuilds a saved design from query values: action and actionData restore the tap action,
        /// f and b name background photos, and fTop and bTop name the stroke overlays. This runs
        /// only when the navigation was started within the app, so coming back from a chooser task
        /// keeps the current drawing.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (e.IsNavigationInitiator)
            {
                #region action
                string actionNavig = "";
                if (this.NavigationContext.QueryString.TryGetValue("action", out actionNavig))
                {
                    m_action = actionNavig;
                }
                if (this.NavigationContext.QueryString.TryGetValue("actionData", out actionNavig))
                {
                    m_actionData = actionNavig;
                }
                #endregion

                 
                string fileNameNav = "";

                #region front photo
                if (this.NavigationContext.QueryString.TryGetValue("f", out fileNameNav))
                {
                    BitmapImage bi = getBitmap(fileNameNav, true, false);
                    if (bi != null)
                    {
                        WriteableBitmap wb = new WriteableBitmap(bi);

                        // Center-crops to the canvas aspect ratio: CalculateSourceDimensions gives
                        // the largest region of that shape, and x and y split the leftover width
                        // or height evenly. For an 800 by 600 photo on a square canvas the region
                        // is 600 by 600 at x = 100, y = 0.
                        Size sd = CalculateSourceDimensions(wb.PixelWidth, wb.PixelHeight, m_MainCanvas.Width, m_MainCanvas.Height);

                        double x = (wb.PixelWidth - sd.Width) / 2;
                        double y = (wb.PixelHeight - sd.Height) / 2;

                        wb = wb.Crop((int)x, (int)y, (int)sd.Width, (int)sd.Height);

                        ImageBrush p = new ImageBrush();
                        p.ImageSource = wb;

                        m_MainCanvas.Background = p;

                    }

                }
                #endregion

                #region top front photo
                // The stored overlay replaces the blank m_wb made in Init and becomes the drawing
                // target, because the front side is the one showing at this point.
                if (this.NavigationContext.QueryString.TryGetValue("fTop", out fileNameNav))
                {
                    BitmapImage bi = getBitmap(fileNameNav, false, false);

                    m_wb =  new WriteableBitmap(bi);

                    // Loop over the pixels
                    for (int pixel = 0; pixel < m_wb.Pixels.Length; pixel++)
                    {
                        // Colors are returned as BGRA
                        // so we need to flip them
                        Color color = new Color();
                        // Alpha comes from bits 24–31, blue from 16–23, green from 8–15 and red
                        // from 0–7; SetPixeli then writes the pixel back from these four bytes.
                        color.B = (byte)((m_wb.Pixels[pixel] >> 16) & 0xFF);
                        color.G = (byte)((m_wb.Pixels[pixel] >> 8) & 0xFF);
                        color.R = (byte)((m_wb.Pixels[pixel]) & 0xFF);
                        color.A = (byte)((m_wb.Pixels[pixel] >> 24) & 0xFF);

                        m_wb.SetPixeli(pixel, color);
                    }

                    m_MainImage.Source = m_wb;
                    // A tap that lands on the overlay image goes to the same handler as a canvas
                    // tap, so it draws in the same way.
                    m_MainImage.Tap += new EventHandler<GestureEventArgs>(m_MainCanvas_Tap);

                    m_wbCurrent = m_wb;
                }
                #endregion

                #region back photo
                // An empty b value means there is no back photo; m_BackClicked is turned on only
                // by a non-empty name that decodes to an image.
                if (this.NavigationContext.QueryString.TryGetValue("b", out fileNameNav))
                {
                    if (fileNameNav != "")
                    {
                        BitmapImage bi = getBitmap(fileNameNav, false, true);

                        if (bi != null)
                        {
                            ImageBrush p = new ImageBrush();
                            p.ImageSource = bi;

                            m_BackCanvas.Background = p;

                            m_BackClicked = true;
                        }
                    }
                }
                #endregion

                #region back top photo
                // Uses the same byte split as for fTop, applied to the back overlay; any non-empty
                // bTop marks the back side as present, even without a back photo.
                if (this.NavigationContext.QueryString.TryGetValue("bTop", out fileNameNav))
                {
                    if (fileNameNav != "")
                    {
                        BitmapImage bi = getBitmap(fileNameNav, false, false);

                        m_wbBack =  new WriteableBitmap(bi);

                        // Loop over the pixels
                        for (int pixel = 0; pixel < m_wbBack.Pixels.Length; pixel++)
                        {
                            // Colors are returned as BGRA
                            // so we need to flip them
                            Color color = new Color();
                            color.B = (byte)((m_wbBack.Pixels[pixel] >> 16) & 0xFF);
                            color.G = (byte)((m_wbBack.Pixels[pixel] >> 8) & 0xFF);
                            color.R = (byte)((m_wbBack.Pixels[pixel]) & 0xFF);
                            color.A = (byte)((m_wbBack.Pixels[pixel] >> 24) & 0xFF);

                            m_wbBack.SetPixeli(pixel, color);
                        }

                        m_BackImage.Source = m_wbBack;
                        m_BackImage.Tap += new EventHandler<GestureEventArgs>(m_MainCanvas_Tap);

                        m_BackClicked = true;
                    }
                }
                #endregion

                // The button label names the side the next flip reaches; the front is still the
                // side showing after a load.
                if (m_BackClicked)
                    m_ReverseButton.Content = "Flip to back";

                UpdatePreview();
            }
        }

        /// <summary>
        /// Sets the blank state before any navigation: white backgrounds, hidden color grids, and
        /// chooser tasks wired to their Completed handlers. It also creates empty overlay bitmaps
        /// sized from the canvas Width and Height. Border rectangles turn light gray under the dark
        /// theme and black otherwise. At the end, the blue from the field initializer is replaced
        /// as the starting brush color.
        /// </summary>
        private void Init()
        {
            #region init canvases
            m_MainCanvas.Background = new SolidColorBrush(Colors.White);
            m_BackCanvas.Background = new SolidColorBrush(Colors.White);
            m_Preview.Background = new SolidColorBrush(Colors.White);
            #endregion

            #region init grids  
            m_ColorGrid.Visibility = Visibility.Collapsed;
            m_CustomGrid.Visibility = Visibility.Collapsed;
            #endregion

            #region init photo chooser
            m_pct = new PhotoChooserTask();
            m_pct.Completed += new EventHandler<PhotoResult>(photoChooser_Completed);
            #endregion

            #region init actions
            m_nct = new PhoneNumberChooserTask();
            m_nct.Completed += new EventHandler<PhoneNumberResult>(numberChooser_Completed);

            m_ect = new EmailAddressChooserTask();
            m_ect.Completed += new EventHandler<EmailResult>(emailChooser_Completed);
            #endregion

            #region init writeable bitmaps
            // The pixel size follows the canvas Width and Height, so touch positions taken
            // relative to the canvas map one to one onto overlay pixels.
            m_wb = new WriteableBitmap((int)m_MainCanvas.Width, (int)m_MainCanvas.Height);
            m_MainImage.Source = m_wb;
            m_wbCurrent = m_wb;
            m_CanvasShowing = m_MainCanvas;

            m_wbBack = new WriteableBitmap((int)m_BackCanvas.Width, (int)m_BackCanvas.Height);
            m_BackImage.Source = m_wbBack;
            #endregion

            // Empty streams mean no photo until one is loaded or chosen; save checks their Length.
            m_stream = new MemoryStream();
            m_bstream = new MemoryStream();

            g_color = new Color();
            g_color.R = 1;
            g_color.G = 1;
            g_color.B = 1;
            g_color.A = 255;

            // The theme resource is a Visibility that is Visible under the dark theme.
            Visibility resource = (Visibility)Application.Current.Resources["PhoneDarkThemeVisibility"];

            if (resource == Visibility.Visible)
            {
                border_rect.Fill = new SolidColorBrush(Colors.LightGray);
                b_rect.Fill = new SolidColorBrush(Colors.LightGray);
            }
            else
            {
                border_rect.Fill = new SolidColorBrush(Colors.Black);
                b_rect.Fill = new SolidColorBrush(Colors.Black);
            }

            m_currentColor = Color.FromArgb(255, 27, 161, 226);
        }

        /// <summary>
        /// Restores the earlier action by checking its radio button and calling action_Checked
        /// directly. m_isLoadComplete is still false here, so that call sets up the fields without
        /// clearing m_actionData or opening a chooser.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            #region check action
            if (m_action == "call")
            {
                call.IsChecked = true;
                // Call and text data are stored as number|name, and only the part after the bar is
                // shown. Without a bar IndexOf returns -1, so Substring(0) shows the whole string.
                m_actionTB.Text = m_actionData.Substring(m_actionData.IndexOf('|') + 1);
                action_Checked(call, null);
            }
            else if (m_action == "text")
            {
                text.IsChecked = true;
                m_actionTB.Text = m_actionData.Substring(m_actionData.IndexOf('|') + 1);
                action_Checked(text, null);
            }
            else if (m_action == "email")
            {
                email.IsChecked = true;
                m_actionTB.Text = m_actionData;
                action_Checked(email, null);
            }
            else if (m_action == "web")
            {
                web.IsChecked = true;
                m_actionTB.Text = m_actionData;
                action_Checked(web, null);
            }
            else if (m_action == "map")
            {
                map.IsChecked = true;
                m_actionTB.Text = m_actionData;
                action_Checked(map, null);
            }
            else if (m_action == "market")
            {
                market.IsChecked = true;
                action_Checked(market,null);
            }
            else
            {
                defaultA.IsChecked = true;
                action_Checked(defaultA, null);
            }
            #endregion

            // From here on, a checked radio button counts as a user choice in action_Checked.
            m_isLoadComplete = true;
        }

        private void m_PaintBrush_Click(object sender, RoutedEventArgs e)
        {
            m_currentTool = Tool.PaintBrush;
        }

        /// <summary>
        /// A single tap stamps one brush-sized dot in the current color, or a transparent dot with
        /// the eraser, then refreshes the preview.
        /// </summary>
        private void m_MainCanvas_Tap(object sender, GestureEventArgs e)
        {
            if (m_currentTool == Tool.PaintBrush)
            {
                PaintBrush(e, m_currentColor);
                UpdatePreview();
            }
            else if (m_currentTool == Tool.Eraser)
            {
                PaintBrush(e, Colors.Transparent);
                UpdatePreview();
            }
        }

        /// <summary>
        /// Renders the visible canvas and its children at 40 percent scale into a new bitmap and
        /// shows it as the preview background; each call allocates a fresh bitmap.
        /// </summary>
        private void UpdatePreview()
        {
            ScaleTransform t = new ScaleTransform();
            t.ScaleX = .4;
            t.ScaleY = .4;

            WriteableBitmap pb = new WriteableBitmap(m_CanvasShowing,t);

            ImageBrush p = new ImageBrush();
            p.ImageSource = pb;

            m_Preview.Background = p;
        }

        private void PaintBrush(GestureEventArgs e,Color c)
        {
            // The position is taken relative to the visible canvas, which matches overlay pixels
            // because Init sized the bitmaps from the canvas.
            Point p = e.GetPosition(m_CanvasShowing);
            DrawPoint(p, c);
        }

        private void DrawPoint(Point p, Color c)
        {
            // FillEllipseCentered takes radii, so a diameter of 20 draws a circle of radius 10
            // around the point; with the eraser the color is Transparent.
            m_wbCurrent.FillEllipseCentered((int)p.X, (int)p.Y, g_diameter / 2, g_diameter / 2, c);
        }

        /// <summary>
        /// Turns each drag delta into a line segment: the previous point is the current origin
        /// minus this delta's translation, and DrawLine joins the two. The sender check limits
        /// drawing to the canvas that is showing.
        /// </summary>
        private void m_MainCanvas_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (sender == m_CanvasShowing)
            {
                if (m_currentTool == Tool.PaintBrush || m_currentTool == Tool.Eraser)
                {
                    Point p = e.ManipulationOrigin;
                    Point p0 = new Point(p.X - e.DeltaManipulation.Translation.X, p.Y - e.DeltaManipulation.Translation.Y);

                    if (m_currentTool == Tool.PaintBrush)
                        DrawLine(p0, p, m_currentColor);
                    else
                        DrawLine(p0, p, Colors.Transparent);

                    UpdatePreview();
                }
            }
        }

        /// <summary>
        /// Stepped Bresenham-style line. The coordinates are swapped so that x runs along the
        /// longer axis and the points are ordered so that x rises. Then x advances by half the
        /// brush diameter, and y moves by the same amount whenever the summed slope reaches 0.5.
        /// Example with diameter 20 from (0,0) to (40,10): derr is 0.25 and x visits 0, 10, 20 and
        /// 30, so dots land at (0,0), (10,0), (20,10) and (30,10). The loop stops before end.X, so
        /// the end point is not stamped by this call.
        /// </summary>
        private void DrawLine(Point begin, Point end, Color c)
        {
            bool isYAxisLonger = Math.Abs(end.Y - begin.Y) > Math.Abs(end.X - begin.X);

            if (isYAxisLonger)
            {
                double tmp;

                tmp = begin.X;
                begin.X = begin.Y;
                begin.Y = tmp;

                tmp = end.X;
                end.X = end.Y;
                end.Y = tmp;
            }

            // This swap comes after the axis swap, which keeps x increasing so the loop only
            // counts upward.
            if (begin.X > end.X)
            {
                Point swap = begin;
                begin = end;
                end = swap;
            }

            double dX = end.X - begin.X;
            double dY = Math.Abs(end.Y - begin.Y);
            double err = 0;
            // When both points coincide, dX is 0 and derr is NaN; a comparison with NaN is false,
            // so y never moves.
            double derr = dY / dX;

            int yStep = -1;
            int y = (int)begin.Y;
            if (begin.Y < end.Y)
            {
                yStep = 1;
            }

            for (int x = (int)begin.X; x < end.X; x += g_diameter / 2)
            {
                Point p;
                if (isYAxisLonger)
                {
                    // Undoes the axis swap when stamping, because the loop variable holds the
                    // original y.
                    p = new Point(y, x);
                }
                else
                {
                    p = new Point(x, y);
                }

                DrawPoint(p,c);
                err += derr;
                if (err >= 0.5)
                {
                    y += (yStep*(g_diameter/2));
                    err--;
                }
            }
        }

        /// <summary>
        /// Hides the editor and toolbar, shows the save dialog and puts the caret after the current
        /// file name text.
        /// </summary>
        private void save_Dialog_Click(object sender, EventArgs e)
        {
            ContentPanel.Visibility = Visibility.Collapsed;
            m_ToolBar.Visibility = Visibility.Collapsed;

            m_SaveDialog.Visibility = Visibility.Visible;
            m_fileName.Focus();
            m_fileName.SelectionStart = m_fileName.Text.Length;
        }

        /// <summary>
        /// Writes the editable design first, then renders and pins the tile; both use the typed
        /// name, which becomes part of every file path.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            save(m_fileName.Text);
            pin(m_fileName.Text);
        }

        /// <summary>
        /// Stores a design in a form OnNavigatedTo can rebuild. f.jpg and b.jpg hold the cropped
        /// photos re-encoded at 437 by 437, fTop and bTop hold the stroke overlays, and a text file
        /// named fileName lists the action, its data and those paths, one per line. f.jpg is
        /// created even when there is no photo and is left empty; getBitmap later reads that back
        /// as null. Back files and lines are written only when m_BackClicked is set.
        /// </summary>
        private void save(string fileName)
        {
            // Both streams may already have been read to the end by an earlier decode, so they are
            // rewound before SetSource.
            m_stream.Position = 0;
            m_bstream.Position = 0;
            BitmapImage frontImage = new BitmapImage();
            if (m_stream.Length != 0)
                frontImage.SetSource(m_stream);

            BitmapImage backImage = null;
            if (m_BackClicked)
            {
                if (m_bstream.Length != 0)
                {
                    backImage = new BitmapImage();
                    backImage.SetSource(m_bstream);
                }
            }

            WriteableBitmap frontBitmap = null;
            if (m_stream.Length != 0)
                frontBitmap = new WriteableBitmap(frontImage);

            WriteableBitmap backBitmap = null;
            if (m_BackClicked)
            {
                if (m_bstream.Length != 0)
                    backBitmap = new WriteableBitmap(backImage);
            }
            
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string path = "/Shared/ShellContent/" + fileName + "f.jpg";

                using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, store))
                {
                    // SaveJpeg scales the photo to 437 by 437 at quality 100; the crop already
                    // matches the canvas aspect ratio.
                    if(frontBitmap != null)
                        frontBitmap.SaveJpeg(file, 437, 437, 0, 100);
                }


                path = "/Shared/ShellContent/" + fileName + "fTop.jpg";

                using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, store))
                {
                    // The overlay is written on every save, even when nothing was drawn.
                    m_wb.WritePNG(file);
                }

                if (m_BackClicked)
                {
                    path = "/Shared/ShellContent/" + fileName + "b.jpg";

                    using (IsolatedStorageFileStream bitmapFile = new IsolatedStorageFileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, store))
                    {
                        if(backBitmap != null)
                            backBitmap.SaveJpeg(bitmapFile, 437, 437, 0, 100);
                    }

                    path = "/Shared/ShellContent/" + fileName + "bTop.jpg";

                    using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, store))
                    {
                        m_wbBack.WritePNG(file);
                    }
                }


                // The descriptor file has no extension and sits at the store root. Its line order
                // is action, action data, f and fTop, then b and bTop when a back side exists.
                using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, store))
                {
                    using (StreamWriter sw = new StreamWriter(file))
                    {
                        sw.WriteLine(m_action);
                        sw.WriteLine(m_actionData);
                        sw.WriteLine("/Shared/ShellContent/" + fileName + "f.jpg");
                        sw.WriteLine("/Shared/ShellContent/" + fileName + "fTop.jpg");
                        if (m_BackClicked)
                        {
                            sw.WriteLine("/Shared/ShellContent/" + fileName + "b.jpg");
                            sw.WriteLine("/Shared/ShellContent/" + fileName + "bTop.jpg");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders each canvas as shown into a 173 by 173 JPEG under /Shared/ShellContent, the
        /// folder the phone shell reads tile images from through isostore: URIs. It then creates a
        /// Start tile whose tap opens MainPage with the action in the query.
        /// </summary>
        private void pin(string fileName)
        {
            // Create the front tile image
            WriteableBitmap mf = new WriteableBitmap(m_MainCanvas, null);

            // Create the back tile image
            WriteableBitmap mb = new WriteableBitmap(m_BackCanvas, null);            

            #region save images
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                #region front
                // Create the file
                string path = "/Shared/ShellContent/" + fileName + ".jpg";

                // Save the image to IsolatedStorage
                using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, store))
                {
                    mf.SaveJpeg(file, 173, 173, 0, 100);
                }
                #endregion

                #region back
                if (m_BackClicked)
                {
                    // Create the file
                    path = "/Shared/ShellContent/" + fileName + "_back.jpg";

                    // Save the image to IsolatedStorage
                    using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, store))
                    {
                        mb.SaveJpeg(file, 173, 173, 0, 100);
                    }
                }
                #endregion
            }
            #endregion

            #region create pin
            // Create StandardTileData object
            StandardTileData newTileData = new StandardTileData();

            // Set the tile's front requisite properties
            newTileData.BackgroundImage = new Uri("isostore:/Shared/ShellContent/" + fileName + ".jpg", UriKind.Absolute);

            // Set the tile's back requisite properties
            if (m_BackClicked)
                newTileData.BackBackgroundImage = new Uri("isostore:/Shared/ShellContent/" + fileName + "_back.jpg", UriKind.Absolute);
            
            // Create the page that should be opened when the user taps the tile
            Random r = new Random();
            // ShellTile.Create throws when a tile with the same URI is already pinned, so a random
            // number below 1000 varies the URI.
            int i = r.Next(1000);
            // actionData is escaped because it can hold a bar, spaces or a full URL; launch and
            // launchData carry the action to the page the tile opens.
            string action = "&launch=" + m_action + "&launchData=" + Uri.EscapeDataString(m_actionData);
            string pageTile = "/MainPage.xaml?rand=" + i + action;

            // Create the tile
            ShellTile.Create(new Uri(pageTile, UriKind.Relative), newTileData);

            #endregion

            
        }

        /// <summary>
        /// Opens the photo chooser once; chooserStarted blocks a second Show until
        /// photoChooser_Completed runs.
        /// </summary>
        private void m_Background_Click(object sender, RoutedEventArgs e)
        {
            if (!chooserStarted)
            {
                chooserStarted = true;
                m_pct.Show();
            }
        }

        /// <summary>
        /// Center-crops the chosen photo to the canvas aspect ratio and shows it behind the visible
        /// side. A JPEG copy of the crop goes into m_stream or m_bstream so save can write it. A
        /// cancelled choice leaves ChosenPhoto null and changes nothing.
        /// </summary>
        private void photoChooser_Completed(object sender, PhotoResult e)
        {
            chooserStarted = false;

            if (e.ChosenPhoto != null)
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.SetSource(e.ChosenPhoto);

                ImageBrush currentBackground = new ImageBrush();

                WriteableBitmap wb = new WriteableBitmap(bitmapImage);

                // The main canvas size is used for the crop on either side.
                Size sd = CalculateSourceDimensions(wb.PixelWidth, wb.PixelHeight, m_MainCanvas.Width, m_MainCanvas.Height);

                double x = (wb.PixelWidth - sd.Width) / 2;
                double y = (wb.PixelHeight - sd.Height) / 2;

                wb = wb.Crop((int)x, (int)y, (int)sd.Width, (int)sd.Height);

                currentBackground.ImageSource = wb;

                m_CanvasShowing.Background = currentBackground;

                UpdatePreview();

                // A new stream replaces the previous one for that side instead of being appended
                // to.
                MemoryStream m = new MemoryStream();
                wb.SaveJpeg(m, wb.PixelWidth, wb.PixelHeight, 0, 100);

                if (m_CanvasShowing == m_MainCanvas)
                {
                    m_stream = m;
                }
                else
                {
                    m_bstream = m;
                }
            }
        }

        /// <summary>
        /// Returns the largest size with the destination's height-to-width ratio that fits inside
        /// the source. It keeps the full source height when the destination is relatively taller,
        /// and the full width otherwise. Example: a 600 by 800 source (ratio 1.333) into 400 by 400
        /// (ratio 1) has the smaller destRatio, so the height becomes 600 * 1 = 600 and the result
        /// is 600 by 600. Equal ratios return the source size unchanged.
        /// </summary>
        private Size CalculateSourceDimensions(double srcWidth, double srcHeight, double destWidth, double destHeight)
        {
            var srcRatio = srcHeight / srcWidth;
            var destRatio = destHeight / destWidth;

            if (srcRatio == destRatio)
                return new Size(srcWidth, srcHeight);

            double calWidth = srcWidth;
            double calHeight = srcHeight;

            if (destRatio > srcRatio)
            {
                calWidth = srcHeight * (destWidth / destHeight);
            }
            else if (destRatio < srcRatio)
            {
                calHeight = srcWidth * destRatio;
            }

            return new Size(calWidth, calHeight);
        }

        /// <summary>
        /// Erases the strokes on the visible side and resets its background to white.
        /// </summary>
        private void m_Clear_Click(object sender, RoutedEventArgs e)
        {
            m_wbCurrent.Clear();
            m_CanvasShowing.Background = new SolidColorBrush(Colors.White);

            UpdatePreview();
        }

        /// <summary>
        /// Switches to erasing; the color swatch turns black and the icon shows the eraser, while
        /// m_currentColor keeps the last brush color.
        /// </summary>
        private void m_Eraser_Click(object sender, RoutedEventArgs e)
        {
            m_currentTool = Tool.Eraser;

            m_ColorGrid.Visibility = Visibility.Collapsed;
            m_ColorButton.Fill = new SolidColorBrush(Colors.Black);

            m_pb_icon.Source = new BitmapImage(new Uri("eraser.png", UriKind.Relative));
        }

        private void m_ColorButton_Click(object sender, RoutedEventArgs e)
        {
            m_ColorGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Each preset button carries its color as a SolidColorBrush background, which is read back
        /// here; picking a color also returns to the brush.
        /// </summary>
        private void m_Color_Click(object sender, RoutedEventArgs e)
        {
            SolidColorBrush sb = (SolidColorBrush)((Button)sender).Background;

            m_currentTool = Tool.PaintBrush;
            m_pb_icon.Source = new BitmapImage(new Uri("brush.png", UriKind.Relative));

            m_currentColor = sb.Color;
            m_ColorButton.Fill = sb;

            m_ColorGrid.Visibility = Visibility.Collapsed;
        }

        private void m_CustomColor_Click(object sender, RoutedEventArgs e)
        {
            m_ColorGrid.Visibility = Visibility.Collapsed;
            m_CustomGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Live preview of the slider color: each slider value is scaled by 255/10, so 10 gives 255
        /// and 5 gives 127 after truncation to byte.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Color c = new Color();
            c.R = (byte)(slider1.Value * 255 / 10);
            c.G = (byte)(slider2.Value * 255 / 10);
            c.B = (byte)(slider3.Value * 255 / 10);
            c.A = 255;

            m_CCRect.Fill = new SolidColorBrush(c);
        }

        /// <summary>
        /// Commits the same color the preview showed and switches back to the brush.
        /// </summary>
        private void m_CCOk_Click(object sender, RoutedEventArgs e)
        {
            m_CustomGrid.Visibility = Visibility.Collapsed;

            Color c = new Color();
            c.R = (byte)(slider1.Value * 255 / 10);
            c.G = (byte)(slider2.Value * 255 / 10);
            c.B = (byte)(slider3.Value * 255 / 10);
            c.A = 255;

            m_currentColor = c;
            m_ColorButton.Fill = new SolidColorBrush(c);

            m_currentTool = Tool.PaintBrush;
            m_pb_icon.Source = new BitmapImage(new Uri("brush.png", UriKind.Relative));
        }

        /// <summary>
        /// Swaps which canvas is visible and moves m_wbCurrent with it; showing the back once marks
        /// the back side as present for save and pin. The preview is refreshed from a one-shot
        /// timer tick that runs after this handler returns, not directly.
        /// </summary>
        private void m_ReverseButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_CanvasShowing == m_MainCanvas)
            {
                m_MainCanvas.Visibility = Visibility.Collapsed;
                m_BackCanvas.Visibility = Visibility.Visible;

                m_wbCurrent = m_wbBack;
                m_CanvasShowing = m_BackCanvas;

                m_BackClicked = true;

                m_ReverseButton.Content = "Flip to front";
            }
            else
            {
                m_BackCanvas.Visibility = Visibility.Collapsed;
                m_MainCanvas.Visibility = Visibility.Visible;

                m_wbCurrent = m_wb;
                m_CanvasShowing = m_MainCanvas;

                m_ReverseButton.Content = "Flip to back";
            }

            DispatcherTimer timer = new DispatcherTimer();
            // new TimeSpan(10) is 10 ticks, one microsecond, so the tick comes as soon as the
            // dispatcher reaches it; Stop inside the handler makes it fire only once.
            timer.Interval = new TimeSpan(10);
            timer.Tick += (s, args) =>
            {
                UpdatePreview();
                timer.Stop();
            };
            timer.Start();
        }

        /// <summary>
        /// Back closes any open overlay (color grids, save or action dialog) and restores the
        /// editor instead of leaving the page; when none is open, normal back navigation runs.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (m_ColorGrid.Visibility == Visibility.Visible ||
                m_CustomGrid.Visibility == Visibility.Visible ||
                m_SaveDialog.Visibility == Visibility.Visible ||
                m_ActionDialog.Visibility == Visibility.Visible)
            {
                m_ColorGrid.Visibility = Visibility.Collapsed;
                m_CustomGrid.Visibility = Visibility.Collapsed;
                m_SaveDialog.Visibility = Visibility.Collapsed;
                m_ActionDialog.Visibility = Visibility.Collapsed;

                ContentPanel.Visibility = Visibility.Visible;
                m_ToolBar.Visibility = Visibility.Visible;

                e.Cancel = true;
            }
            else
            {
                base.OnBackKeyPress(e);
            }
        }

        private void setAction_Click(object sender, RoutedEventArgs e)
        {
            ContentPanel.Visibility = Visibility.Collapsed;
            m_ToolBar.Visibility = Visibility.Collapsed;

            m_ActionDialog.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Records the checked radio button's Name as m_action, so control names must match the
        /// strings tested in Loaded and sent in the tile URI. Web and map take typed text. Call,
        /// text and email lock the text box and open a chooser, but only after Loaded, so restoring
        /// an action neither relaunches a chooser nor clears its data.
        /// </summary>
        private void action_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            m_action = rb.Name;
            m_actionTB.IsEnabled = true;

            if (rb.Name == "defaultA")
            {
                m_actionName.Visibility = Visibility.Collapsed;
                m_actionTB.Visibility = Visibility.Collapsed;
            }
            else if (rb.Name == "market")
            {
                m_actionName.Visibility = Visibility.Collapsed;
                m_actionTB.Visibility = Visibility.Collapsed;
            }
            else if (rb.Name == "web")
            {
                // On a user choice the old data is cleared and the box is prefilled with the web
                // prefix; during a restore the loaded text stays.
                if (m_isLoadComplete)
                {
                    m_actionData = "";
                    m_actionTB.Text = "http://www.";
                }
                m_actionName.Text = "Url: (must begin with http or https)";
                m_actionName.Visibility = Visibility.Visible;
                m_actionTB.Visibility = Visibility.Visible;
                m_actionTB.SelectionStart = m_actionTB.Text.Length;

                InputScope scope = new InputScope();
                InputScopeName scopeName = new InputScopeName();
                scopeName.NameValue = InputScopeNameValue.Url;
                scope.Names.Add(scopeName);

                m_actionTB.InputScope = scope;
            }
            else if (rb.Name == "call")
            {
                m_actionName.Text = "Contact:";
                m_actionTB.IsEnabled = false;

                // The box stays disabled; numberChooser_Completed fills it with the chosen contact
                // name.
                if (!chooserStarted && m_isLoadComplete)
                {
                    m_actionData = "";

                    chooserStarted = true;
                    m_nct.Show();
                }

            }
            else if (rb.Name == "text")
            {
                m_actionName.Text = "Contact:";
                m_actionTB.IsEnabled = false;

                if (!chooserStarted && m_isLoadComplete)
                {
                    m_actionData = "";

                    chooserStarted = true;
                    m_nct.Show();
                }

            }
            else if (rb.Name == "email")
            {
                m_actionName.Text = "Email address:";
                m_actionTB.IsEnabled = false;
                
                if (!chooserStarted && m_isLoadComplete)
                {
                    m_actionData = "";

                    chooserStarted = true;
                    m_ect.Show();
                }
            }
            else if (rb.Name == "map")
            {
                if (m_isLoadComplete)
                {
                    m_actionData = "";
                    m_actionTB.Text = "";
                }
                m_actionName.Text = "Address:";
                m_actionName.Visibility = Visibility.Visible;
                m_actionTB.Visibility = Visibility.Visible;
                m_actionTB.SelectionStart = m_actionTB.Text.Length;

                InputScope scope = new InputScope();
                InputScopeName scopeName = new InputScopeName();
                scopeName.NameValue = InputScopeNameValue.MapsStreetAddress;
                scope.Names.Add(scopeName);

                m_actionTB.InputScope = scope;
            }
        }

        /// <summary>
        /// Call, text and email keep the data set by their Completed handler unless it is still
        /// empty, while web and map always take the typed text. For default and market, the hidden
        /// box's text is copied only when the data is empty.
        /// </summary>
        private void action_save_Click(object sender, RoutedEventArgs e)
        {
            if (m_actionData == "" || m_action == "web" || m_action == "map")
                m_actionData = m_actionTB.Text;

            ContentPanel.Visibility = Visibility.Visible;
            m_ToolBar.Visibility = Visibility.Visible;

            m_ActionDialog.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Stores number|name, the format Loaded splits on the bar. A cancelled chooser still shows
        /// the label and box but leaves m_actionData as it was, which action_Checked emptied before
        /// showing the chooser.
        /// </summary>
        private void numberChooser_Completed(object sender, PhoneNumberResult e)
        {
            chooserStarted = false;

            m_actionName.Visibility = Visibility.Visible;
            m_actionTB.Visibility = Visibility.Visible;

            if (e.TaskResult == TaskResult.OK)
            {
                m_actionTB.Text = e.DisplayName;
                m_actionData = e.PhoneNumber + "|" + e.DisplayName;

                m_actionTB.IsEnabled = false;
            }
        }

        /// <summary>
        /// The address is both the shown text and the stored data, so Loaded shows it without
        /// splitting.
        /// </summary>
        private void emailChooser_Completed(object sender, EmailResult e)
        {
            chooserStarted = false;

            m_actionName.Visibility = Visibility.Visible;
            m_actionTB.Visibility = Visibility.Visible;

            if (e.TaskResult == TaskResult.OK)
            {
                m_actionTB.Text = e.Email;
                m_actionData = e.Email;

                m_actionTB.IsEnabled = false;
            }
        }

    }
}
