/*
 * Provides a tile control whose fill colour comes from two flags, a typed list of WindowRep
 * objects, and COM interface declarations for interop. The SelectMe, DeSelectMe, HalfSelectMe and
 * HalfDeSelectMe methods each change one flag and call Invalidate, which leads to OnPaint and then
 * DrawIt. WndCollection stores its items in CollectionBase's list and casts them back to WindowRep
 * when read. The COM interfaces are bound by their Guid attributes, and their method order sets
 * the native slot each call uses.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Drawing;
using GoogleDesktopAPILib;

namespace Workspaces
{
 public class Workspace : UserControl
	{
		public string	WSName;
		/// <summary>
		/// Both flags can be true at the same time, and DrawIt gives isSelected priority over
		/// isHalfSelected.
		/// </summary>
		bool			isSelected;
		bool			isHalfSelected;

		public Workspace(string s)
		{
			// With both flags false, the first paint fills the control with DarkGray.
			isSelected = false;
			isHalfSelected = false;
			WSName = s;
		}

		private void DrawIt(Graphics g)
		{
			// The rectangle covers the whole client area from its own origin, so one fill colours
			// the entire tile.
			System.Drawing.Rectangle	r = new Rectangle(0, 0, this.Width, this.Height);
			// Selected gives RoyalBlue whatever the half flag is. Half-selected alone gives
			// CornflowerBlue, and neither flag gives DarkGray. For example, isSelected=false with
			// isHalfSelected=true paints CornflowerBlue.
			if (isSelected)
			{
				g.FillRectangle(Brushes.RoyalBlue, r);			
			}
			else
				if (isHalfSelected)
				{
					g.FillRectangle(Brushes.CornflowerBlue, r);
				}
				else
					g.FillRectangle(Brushes.DarkGray, r);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// DrawIt runs after base.OnPaint raises the Paint event, so its fill covers anything
			// the Paint handlers drew.
			DrawIt(e.Graphics);
		}

		public void	SelectMe()
		{
			isSelected = true;
			// Without Invalidate, the old colour would stay on screen until something else forced
			// a repaint.
			Invalidate();
		}

		public void	DeSelectMe()
		{
			isSelected = false;
			Invalidate();
		}

		public	void	HalfSelectMe()
		{
			isHalfSelected = true;
			Invalidate();
		}
		public void	HalfDeSelectMe()
		{
			isHalfSelected = false;
			Invalidate();
		}

		public Rectangle GetRect()
		{
			// Location is relative to the parent, so this rectangle is in the parent's
			// coordinates.
			return new Rectangle(Location, Size);
		}
	};

#region "Window Representation
[Serializable]
public class WndCollection : CollectionBase
{
  public WndCollection()
  {
  }

  public WndCollection(WndCollection val)
  {
    this.AddRange(val);
  }

  public WndCollection(WindowRep[] val)
  {
    this.AddRange(val);
  }

  public WindowRep this[int index]
  {
    get
    {
      // Items come in through the typed Add and Insert methods and are cast back to WindowRep when
      // read.
      return ((WindowRep)(base.List[index]));
    }
    set
    {
      base.List[index] = value;
    }
  }

  public int Add(WindowRep val)
  {
    return base.List.Add(val);
  }

  public void AddRange(WindowRep[] val)
  {
    for (int i = 0; (i < val.Length); i = (i + 1))
    {
      this.Add(val[i]);
    }
  }

  public void AddRange(WndCollection val)
  {
    for (int i = 0; (i < val.Count); i = (i + 1))
    {
      this.Add(val[i]);
    }
  }

  public bool Contains(WindowRep val)
  {
    return base.List.Contains(val);
  }

  public void CopyTo(WindowRep[] array, int index)
  {
    ((ICollection)(base.List)).CopyTo(array, index);
  }

  public int IndexOf(WindowRep val)
  {
    return base.List.IndexOf(val);
  }

  public void Insert(int index, WindowRep val)
  {
    base.List.Insert(index, val);
  }

  /// <summary>
  /// Returning the typed enumerator lets foreach yield WindowRep values without a cast at the call
  /// site.
  /// </summary>
  public WindowRepEnumerator GetEnumerator()
  {
    return new WindowRepEnumerator(this);
  }

  public void Remove(WindowRep val)
  {
    base.List.Remove(val);
  }

  public class WindowRepEnumerator : IEnumerator
  {
    IEnumerator baseEnumerator;

    IEnumerable temp;

    public WindowRepEnumerator(WndCollection mappings)
    {
			this.temp = mappings;
      // The enumerator wraps CollectionBase's own list enumerator, so changing the collection
      // while enumerating makes that enumerator fail.
      this.baseEnumerator = temp.GetEnumerator();
    }

    public WindowRep Current
    {
      get
      {
        return ((WindowRep)(this.baseEnumerator.Current));
      }
    }

    object IEnumerator.Current
    {
      get
      {
        return baseEnumerator.Current;
      }
    }

    public bool MoveNext()
    {
      return this.baseEnumerator.MoveNext();
    }

    public void Reset()
    {
      this.baseEnumerator.Reset();
    }
  }
}
#endregion 

[ComVisible(false)]
public struct PROPPAGEINFO
{
    /// <summary>
    /// Fields are marshalled in declaration order because structs default to sequential layout, so
    /// reordering them changes the native layout.
    /// </summary>
    public uint			cb;
    public IntPtr		szTitle;
    public Size			size;
    public IntPtr		szDocString;
    public IntPtr		szHelpFile;
    public uint			dwHelpContext;
}

/// <summary>
/// For an IUnknown-based ComImport interface, each method maps to a native slot in declaration
/// order, so adding, removing or reordering methods sends calls to the wrong slot.
/// </summary>
[ComImport, Guid("B196B28D-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IPropertyPage
{
  void SetPageSite(IPropertyPageSite site);

  void Activate(IntPtr wndParent, ref Win32.Rect rect, bool modal);

  void Deactivate();

  void GetPageInfo(ref PROPPAGEINFO info);

  /// <summary>
  /// SizeParamIndex=0 makes the marshaller take the array length from count.
  /// </summary>
  void SetObjects(uint count, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.IUnknown, SizeParamIndex=0)] object[] objs);

  void Show(uint cmdShow);

  void Move(ref Win32.Rect rect);

  /// <summary>
  /// PreserveSig returns the raw HRESULT as a uint instead of throwing an exception when it reports
  /// failure.
  /// </summary>
  [PreserveSig]
  uint IsPageDirty();

  void Apply();

  void Help([MarshalAs(UnmanagedType.LPWStr)] string helpDir);

  [PreserveSig]
  uint TranslateAccelerator(ref Message msg);
}

[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B196B28C-BAB4-101A-B69C-00AA00341D07")]
public interface IPropertyPageSite
{
  void OnStatusChange(uint dwFlags);

  void GetLocaleID(out uint LocaleID);

  void GetPageContainer([MarshalAs(UnmanagedType.IUnknown)] out object objs);

  [PreserveSig]
  uint TranslateAccelerator(ref Message msg);
}

[ComImport, Guid("7FD52380-4E07-101B-AE2D-08002B2EC713"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IPersistStreamInit
{
  void GetClassID(out Guid classId);
  [PreserveSig]
  uint IsDirty();
  void Load(UCOMIStream stm);
  void Save(UCOMIStream stm, bool clearDirty);
  ulong GetSizeMax();
  void InitNew();
}

[ComImport, Guid("B196B28B-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface ISpecifyPropertyPages
{
  void GetPages(ref CAUUID pages);
}

[ComImport, Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IObjectWithSite
{
  void SetSite([MarshalAs(UnmanagedType.IUnknown)] object site);

  void GetSite(ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object site);
}

[ComImport, Guid("9BFBBC02-EFF1-101A-84ED-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IPropertyNotifySink
{
  /// <summary>
  /// With PreserveSig, these methods return the int status code directly to the caller.
  /// </summary>
  [PreserveSig]
  int OnChanged(int dispId);

  [PreserveSig]
  int OnRequestEdit(int dispId);
}

[ComImport, Guid("00000000-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUnknown
{
  void QueryInterface([MarshalAs(UnmanagedType.IUnknown)] out object obj);

  [PreserveSig]
  uint AddRef();

  [PreserveSig]
  uint Release();
}
}
