/*
 * Builds a horizontal record-navigation bar that acts on the owning navigator's CurrencyManager.
 * The bar holds first/previous/next/last buttons, a position text box with a count label, and
 * add/delete/edit/apply/cancel/save/reload buttons. Initialize creates every child, nests them in
 * panels and records them in the ordered elements list. Button clicks only forward to the
 * navigator's RaiseButtonClick, while the Move*, *Record, *Edit and *Data methods do the
 * CurrencyManager work and send any exception through RaiseMovingError. Setters that change
 * appearance call ReapplyTheme, whose ApplyStyle path restyles all children and then refreshes
 * button states and the count text. The position box tracks typed edits with IsValueChanged:
 * validation or Enter applies them, and Escape or UpdatePositionText restores the current position
 * and clears the flag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// The IImageLayout members simply return the ButtonImageSize, ButtonImageAlignment and
/// ButtonImageScaling values kept on this element.
/// </summary>
internal class DataNavigatorElement : XInputElement, IImageLayout
{
	// 호스트 요소
	private DockPanel dockPanel;

	// 버튼 배치 패널
	private RowPanel buttonPanel;
	// 이동 위치 지정 상자와 항목 개수 표시 요소 배치 패널
	private RowPanel positionPanel;
	/// <summary>
	/// Docked with DockStyle.Fill beside buttonPanel; Initialize adds no children to it.
	/// </summary>
	private RowPanel rightPanel;

	// 첫 항목 이동 버튼
	private NavigatorButton moveFirstButton;
	// 이전 항목으로 이동 버튼
	private RepeatNavigatorButton movePreviousButton;
	/// <summary>
	/// ApplyStyle gives each NavigatorSeparator its width from the visible elements around it in
	/// the elements list, so a separator can shrink to zero width.
	/// </summary>
	private NavigatorSeparator positionLeadSeparator;

	// 이동 위치 지정 상자
	private InputTextElement positionBox;
	private NavigatorSeparator positionSeparator;

	// 하위 항목 개수 표시 요소
	private TextElement countLabel;
	private NavigatorSeparator countSeparator;

	// 다음 항목으로 이동 버튼
	private RepeatNavigatorButton moveNextButton;
	// 끝 항목 이동 버튼
	private NavigatorButton moveLastButton;
	private NavigatorSeparator moveSeparator;

	// 항목 추가 버튼
	private NavigatorButton addNewButton;
	// 항목 삭제 버튼
	private NavigatorButton deleteButton;
	// 항목 편집 버튼
	private NavigatorButton editButton;
	private NavigatorSeparator editSeparator;
	// 항목 적용 버튼
	private NavigatorButton applyButton;
	// 항목 취소 버튼
	private NavigatorButton cancelButton;
	private NavigatorSeparator saveSeparator;

	// 저장 버튼
	private NavigatorButton saveButton;
	// 다시 불러오기 버튼
	private NavigatorButton reloadButton;

	// 각 버튼의 이미지 요소
	private ImageStyleElement moveFirstImage;
	private ImageStyleElement movePreviousImage;
	private ImageStyleElement moveNextImage;
	private ImageStyleElement moveLastImage;
	private ImageStyleElement addNewImage;
	private ImageStyleElement deleteImage;
	private ImageStyleElement editImage;
	private ImageStyleElement applyImage;
	private ImageStyleElement cancelImage;
	private ImageStyleElement saveImage;
	private ImageStyleElement reloadImage;

	// 각 버튼의 설명 보조 문자열 목록
	private string[] toolTips;

	// 이동 위치 지정 상자 텍스트 정렬
	private HorizontalAlignment inputAlignment;

	// 숫자 위치 지정 상자 오류 메시지 문자열
	private string validationErrorFormat;

	// "항목 편집 버튼" 표시 여부
	private bool editVisible;
	// "저장 버튼" 표시 여부
	private bool saveVisible;
	// "다시 불러오기 버튼" 표시 여부
	private bool reloadVisible;

	// 표시할 항목
	private InputNavigatorItems visibleItems = InputNavigatorItems.All;

	// 항목 내용 목록
	private ArrayList elements = new ArrayList();

	// 버튼 이미지 크기
	private System.Drawing.Size imageSize = InputUtil.NotSetSize;
	// 버튼 이미지 배치
	private InputImageAlignment imageAlignment = InputImageAlignment.MiddleCenter;
	// 버튼 이미지 크기 조정 방식
	private InputImageScaling imageScaling = InputImageScaling.Scale;

	// 이동 위치 지정 상자 너비
	private int positionBoxWidth = 50;

	/// <summary>
	/// The constructor builds nothing itself; all children are created in the Initialize override.
	/// </summary>
	internal DataNavigatorElement(InputDataNavigator navigator) : base(navigator)
	{
	}

	protected override void Initialize()
	{
		// The base setup runs first, so the orientation, focus and child settings below are
		// applied on top of it.
		base.Initialize();

		// 배치 방향을 설정합니다.
		Orientation = Orientation.Horizontal;
		// 탭 지정 가능 여부를 설정합니다.
		Focusable = false;

		// 현재 요소들을 구성합니다.
		dockPanel = new DockPanel();

		// buttonPanel holds every button and nests positionPanel between Previous and Next, so the
		// position box and count label sit in the middle of the move buttons.
		buttonPanel = new RowPanel();
		positionPanel = new RowPanel();
		rightPanel = new RowPanel();

		moveFirstButton = new NavigatorButton(this, InputNavigatorButton.MoveFirst);
		movePreviousButton = new RepeatNavigatorButton(this, InputNavigatorButton.MovePrevious);
		positionLeadSeparator = new NavigatorSeparator(this);

		positionBox = new InputTextElement(this);
		positionSeparator = new NavigatorSeparator(this);

		countLabel = new TextElement();
		countSeparator = new NavigatorSeparator(this);

		moveNextButton = new RepeatNavigatorButton(this, InputNavigatorButton.MoveNext);
		moveLastButton = new NavigatorButton(this, InputNavigatorButton.MoveLast);
		moveSeparator = new NavigatorSeparator(this);

		addNewButton = new NavigatorButton(this, InputNavigatorButton.AddNew);
		deleteButton = new NavigatorButton(this, InputNavigatorButton.Delete);
		editButton = new NavigatorButton(this, InputNavigatorButton.Edit);
		editSeparator = new NavigatorSeparator(this);
		applyButton = new NavigatorButton(this, InputNavigatorButton.Apply);
		cancelButton = new NavigatorButton(this, InputNavigatorButton.Cancel);
		saveSeparator = new NavigatorSeparator(this);

		saveButton = new NavigatorButton(this, InputNavigatorButton.Save);
		reloadButton = new NavigatorButton(this, InputNavigatorButton.Reload);

		// Edit, Save and Reload start hidden to agree with editVisible, saveVisible and
		// reloadVisible, which default to false; their setters only act when the value changes, so
		// a mismatch here would never be corrected.
		editButton.Visible = false;
		saveButton.Visible = false;
		reloadButton.Visible = false;

		// The move images get true and the edit-group images get false as the second argument;
		// each image becomes the only child of its button below.
		moveFirstImage = new ImageStyleElement(this, true);
		movePreviousImage = new ImageStyleElement(this, true);
		moveNextImage = new ImageStyleElement(this, true);
		moveLastImage = new ImageStyleElement(this, true);

		addNewImage = new ImageStyleElement(this, false);
		deleteImage = new ImageStyleElement(this, false);
		editImage = new ImageStyleElement(this, false);
		applyImage = new ImageStyleElement(this, false);
		cancelImage = new ImageStyleElement(this, false);
		saveImage = new ImageStyleElement(this, false);
		reloadImage = new ImageStyleElement(this, false);

		moveFirstButton.Children.Add(moveFirstImage);
		movePreviousButton.Children.Add(movePreviousImage);
		moveNextButton.Children.Add(moveNextImage);
		moveLastButton.Children.Add(moveLastImage);

		addNewButton.Children.Add(addNewImage);
		deleteButton.Children.Add(deleteImage);
		editButton.Children.Add(editImage);
		applyButton.Children.Add(applyImage);
		cancelButton.Children.Add(cancelImage);
		saveButton.Children.Add(saveImage);
		reloadButton.Children.Add(reloadImage);

		buttonPanel.Children.Add(moveFirstButton);
		buttonPanel.Children.Add(movePreviousButton);

		positionPanel.Children.Add(positionLeadSeparator);
		positionPanel.Children.Add(positionBox);
		positionPanel.Children.Add(positionSeparator);
		positionPanel.Children.Add(countLabel);
		positionPanel.Children.Add(countSeparator);

		buttonPanel.Children.Add(positionPanel);
		buttonPanel.Children.Add(moveNextButton);
		buttonPanel.Children.Add(moveLastButton);
		buttonPanel.Children.Add(moveSeparator);
		buttonPanel.Children.Add(addNewButton);
		buttonPanel.Children.Add(deleteButton);
		buttonPanel.Children.Add(editButton);
		buttonPanel.Children.Add(editSeparator);
		buttonPanel.Children.Add(applyButton);
		buttonPanel.Children.Add(cancelButton);
		buttonPanel.Children.Add(saveSeparator);
		buttonPanel.Children.Add(saveButton);
		buttonPanel.Children.Add(reloadButton);

		// buttonPanel docks left at its natural width and rightPanel fills whatever width remains.
		dockPanel.AddChild(buttonPanel, DockStyle.Left);
		dockPanel.AddChild(rightPanel, DockStyle.Fill);

		Children.Add(dockPanel);

		// This list must keep the same order as the visual layout, because GetNeighborFlags and
		// NavigatorSeparator.ApplyStyle find neighbours by index; a new item must be inserted at
		// the matching position. Example indices: 9 is moveSeparator, 13 is editSeparator, 18 is
		// reloadButton.
		elements.Add(moveFirstButton);
		elements.Add(movePreviousButton);
		elements.Add(positionLeadSeparator);
		elements.Add(positionBox);
		elements.Add(positionSeparator);
		elements.Add(countLabel);
		elements.Add(countSeparator);
		elements.Add(moveNextButton);
		elements.Add(moveLastButton);
		elements.Add(moveSeparator);
		elements.Add(addNewButton);
		elements.Add(deleteButton);
		elements.Add(editButton);
		elements.Add(editSeparator);
		elements.Add(applyButton);
		elements.Add(cancelButton);
		elements.Add(saveSeparator);
		elements.Add(saveButton);
		elements.Add(reloadButton);

		// Each click handler only raises the navigator's button event with the button's enum
		// value; the actual movement or edit is performed by whichever method that event leads to.
		moveFirstButton.Click += new EventHandler(OnMoveFirstClick);
		movePreviousButton.Click += new EventHandler(OnMovePreviousClick);
		moveNextButton.Click += new EventHandler(OnMoveNextClick);
		moveLastButton.Click += new EventHandler(OnMoveLastClick);
		addNewButton.Click += new EventHandler(OnAddNewClick);
		deleteButton.Click += new EventHandler(OnDeleteClick);
		editButton.Click += new EventHandler(OnEditClick);
		applyButton.Click += new EventHandler(OnApplyClick);
		cancelButton.Click += new EventHandler(OnCancelClick);
		saveButton.Click += new EventHandler(OnSaveClick);
		reloadButton.Click += new EventHandler(OnReloadClick);

		// GetToolTipText and SetToolTipText index this array with the cast enum value, so it only
		// lines up while InputNavigatorButton values run from 0 to count-1.
		toolTips = new string[Enum.GetValues(typeof(InputNavigatorButton)).Length];
		for (int i = 0; i < toolTips.Length; i++)
		{
			// Filling with empty strings means an unset tooltip reads as empty rather than null;
			// SetToolTipText keeps this by storing empty for null.
			toolTips[i] = string.Empty;
		}
		this.validationErrorFormat = InputDefaults.IncorrectPositionMessage;

		// The box is made single-line and left out of tab order. Enter and Escape are handled in
		// OnPositionKeyDown and OnPositionKeyPress instead of being typed into the text.
		TextBox tBox = positionBox.TextBox;
		tBox.AcceptsTab = false;
		tBox.TabStop = false;
		tBox.AcceptsReturn = false;
		tBox.Multiline = false;
		// TextChanged sets IsValueChanged, which gates validation, applying and cancelling of a
		// typed position.
		tBox.TextChanged += new EventHandler(OnPositionTextChanged);

		tBox.GotFocus += new EventHandler(OnPositionGotFocus);
		tBox.LostFocus += new EventHandler(OnPositionLostFocus);

		tBox.KeyDown += new KeyEventHandler(OnPositionKeyDown);
		tBox.KeyUp += new KeyEventHandler(OnPositionKeyUp);
		tBox.KeyPress += new KeyPressEventHandler(OnPositionKeyPress);

		tBox.MouseDown += new MouseEventHandler(OnPositionMouseDown);
		tBox.MouseMove += new MouseEventHandler(OnPositionMouseMove);
		tBox.MouseUp += new MouseEventHandler(OnPositionMouseUp);

		// Sets the enabled baseline that UpdateButtonStates later copies into Enabled and combines
		// with the data state.
		this.ElementEnabled = true;
	}

	#region IImageLayout interface
	System.Drawing.Size IImageLayout.ImageSize
	{
		get
		{
			return ButtonImageSize;
		}
	}
	InputImageAlignment IImageLayout.ImageAlignment
	{
		get
		{
			return ButtonImageAlignment;
		}
	}
	InputImageScaling IImageLayout.ImageScaling
	{
		get
		{
			return ButtonImageScaling;
		}
	}
	#endregion

	#region 비공개 멤버 변수 공개 처리 속성
	/// <summary>
	/// Exposes the ordered child list so each NavigatorSeparator can find its own index and inspect
	/// its neighbours.
	/// </summary>
	internal ArrayList Elements
	{
		get
		{
			return this.elements;
		}
	}

	// 표시할 항목
	internal InputNavigatorItems VisibleItems
	{
		get
		{
			return visibleItems;
		}
		set
		{
			// Only a real change recomputes visibility. Ten items follow the flags; Edit, Save and
			// Reload are governed by their own bool properties, and separators are not toggled
			// here but resized by the ReapplyTheme restyle.
			if (visibleItems != value)
			{
				visibleItems = value;

				// Each item is shown only when all of its flag bits are set; for example, a value
				// holding just MoveFirstButton and MoveNextButton hides the other eight items.
				moveFirstButton.Visible = IsItemVisible(InputNavigatorItems.MoveFirstButton);
				movePreviousButton.Visible = IsItemVisible(InputNavigatorItems.MovePreviousButton);
				positionBox.Visible = IsItemVisible(InputNavigatorItems.PositionInputBox);
				countLabel.Visible = IsItemVisible(InputNavigatorItems.CountLabel);
				moveNextButton.Visible = IsItemVisible(InputNavigatorItems.MoveNextButton);
				moveLastButton.Visible = IsItemVisible(InputNavigatorItems.MoveLastButton);
				addNewButton.Visible = IsItemVisible(InputNavigatorItems.AddNewButton);
				deleteButton.Visible = IsItemVisible(InputNavigatorItems.DeleteButton);
				applyButton.Visible = IsItemVisible(InputNavigatorItems.ApplyButton);
				cancelButton.Visible = IsItemVisible(InputNavigatorItems.CancelButton);

				// 스타일 관련된 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}

	// 항목 편집 버튼 표시 여부
	internal bool EditVisible
	{
		get
		{
			return editVisible;
		}
		set
		{
			if (editVisible != value)
			{
				editVisible = value;

				editButton.Visible = value;

				// 스타일 관련된 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}
	// 저장 버튼 표시 여부
	internal bool SaveVisible
	{
		get
		{
			return saveVisible;
		}
		set
		{
			if (saveVisible != value)
			{
				saveVisible = value;

				saveButton.Visible = value;

				// 스타일 관련된 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}

	// 다시 불러오기 버튼 표시 여부
	internal bool ReloadVisible
	{
		get
		{
			return reloadVisible;
		}
		set
		{
			if (reloadVisible != value)
			{
				reloadVisible = value;

				reloadButton.Visible = value;

				// 스타일 관련된 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}

	// 버튼의 이미지 크기
	internal System.Drawing.Size ButtonImageSize
	{
		get
		{
			return imageSize;
		}
		set
		{
			// Compares width and height separately, so assigning an equal Size does not trigger a
			// restyle.
			if (imageSize.Width != value.Width ||
				imageSize.Height != value.Height)
			{
				imageSize = value;

				// 스타일 관련된 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}
	// 버튼의 이미지 배치
	internal InputImageAlignment ButtonImageAlignment
	{
		get
		{
			return imageAlignment;
		}
		set
		{
			if (imageAlignment != value)
			{
				imageAlignment = value;

				// 스타일 관련된 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}
	// 버튼의 이미지 크기 조정 방식
	internal InputImageScaling ButtonImageScaling
	{
		get
		{
			return imageScaling;
		}
		set
		{
			if (imageScaling != value)
			{
				imageScaling = value;

				// 스타일 관련된 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}

	// 이동 위치 지정 상자의 너비
	internal int PositionBoxWidth
	{
		get
		{
			return positionBoxWidth;
		}
		set
		{
			// Zero or negative widths are ignored and the previous width stays. The value is
			// stored unscaled and zoomed in ApplyStyle.
			if (positionBoxWidth != value &&
				value > 0)
			{
				positionBoxWidth = value;
				// 스타일 관련된 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}

	// 각 해당 버튼의 이미지
	internal System.Drawing.Image FirstImage
	{
		get
		{
			return moveFirstImage.Image;
		}
		set
		{
			// Image setters write straight to the image element and do not call ReapplyTheme.
			moveFirstImage.Image = value;
		}
	}
	internal System.Drawing.Image PreviousImage
	{
		get
		{
			return movePreviousImage.Image;
		}
		set
		{
			movePreviousImage.Image = value;
		}
	}
	internal System.Drawing.Image NextImage
	{
		get
		{
			return moveNextImage.Image;
		}
		set
		{
			moveNextImage.Image = value;
		}
	}
	internal System.Drawing.Image LastImage
	{
		get
		{
			return moveLastImage.Image;
		}
		set
		{
			moveLastImage.Image = value;
		}
	}

	internal System.Drawing.Image AddImage
	{
		get
		{
			return addNewImage.Image;
		}
		set
		{
			addNewImage.Image = value;
		}
	}
	internal System.Drawing.Image DeleteImage
	{
		get
		{
			return deleteImage.Image;
		}
		set
		{
			deleteImage.Image = value;
		}
	}
	internal System.Drawing.Image EditImage
	{
		get
		{
			return editImage.Image;
		}
		set
		{
			editImage.Image = value;
		}
	}
	internal System.Drawing.Image ApplyImage
	{
		get
		{
			return applyImage.Image;
		}
		set
		{
			applyImage.Image = value;
		}
	}
	internal System.Drawing.Image CancelImage
	{
		get
		{
			return cancelImage.Image;
		}
		set
		{
			cancelImage.Image = value;
		}
	}
	internal System.Drawing.Image SaveImage
	{
		get
		{
			return saveImage.Image;
		}
		set
		{
			saveImage.Image = value;
		}
	}
	internal System.Drawing.Image ReloadImage
	{
		get
		{
			return reloadImage.Image;
		}
		set
		{
			reloadImage.Image = value;
		}
	}

	// 이동 버튼 반복 지연 시간
	internal int Delay
	{
		get
		{
			// The getter reads only moveNextButton; the setter writes both repeat buttons, so the
			// two stay equal when changed through this property.
			return moveNextButton.Delay;
		}
		set
		{
			movePreviousButton.Delay = value;
			moveNextButton.Delay = value;
		}
	}
	// 이동 버튼 반복 간격
	internal int Interval
	{
		get
		{
			return moveNextButton.Interval;
		}
		set
		{
			movePreviousButton.Interval = value;
			moveNextButton.Interval = value;
		}
	}

	// 이동 위치 입력 상자의 정렬 방식
	internal HorizontalAlignment InputAlignment
	{
		get
		{
			return inputAlignment;
		}
		set
		{
			if (inputAlignment != value)
			{
				inputAlignment = value;
				// 스타일 관련 부분을 다시 적용합니다.
				ReapplyTheme();
			}
		}
	}

	// 숫자 위치 입력 상자에 범위외 숫자를 입력했을 때 나오는 알림 문구
	internal string ValidationErrorFormat
	{
		get
		{
			return validationErrorFormat;
		}
		set
		{
			validationErrorFormat = value;
		}
	}

	internal TextBox PositionBox
	{
		get
		{
			return positionBox.TextBox;
		}
	}
	#endregion

	/// <summary>
	/// Returns -1 while the dock panel sizes itself; otherwise it returns the panel's fixed width.
	/// </summary>
	internal override int ElementWidth
	{
		get
		{
			if (!dockPanel.AutoWidth)
			{
				return dockPanel.Width;
			}
			return -1;
		}
		set
		{
			dockPanel.Width = value;
		}
	}
	internal override int ElementHeight
	{
		get
		{
			if (!dockPanel.AutoHeight)
			{
				return dockPanel.Height;
			}
			return -1;
		}
		set
		{
			dockPanel.Height = value;
		}
	}

	/// <summary>
	/// The position box is reported as the content element, the part that takes focus and text
	/// input.
	/// </summary>
	internal override Element ContentElement
	{
		get
		{
			return positionBox;
		}
	}

	#region 스타일 변경 적용
	protected override bool UpdateStyle(DynamicStyle dynamicStyle, Element originalElement)
	{
		// The style builder owning the dynamic style supplies the current theme, whose color set
		// drives the cases below.
		InputStyle iss = ((InputPanelStyleBuilder)dynamicStyle.Owner).CurrentStyle;
		StyleColorSet scs = iss.ColorSet;

		switch (dynamicStyle.Name)
		{
			// 버튼
			case "NavigatorButton":
				ButtonElement be = (ButtonElement)originalElement;
				// Pressed takes precedence over hot. If neither is set, the back brush is left as
				// it was, but the style still counts as handled.
				if (be.IsPressed)
				{
					dynamicStyle.BackBrushProvider = iss.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
				}
				else if (be.IsHot)
				{
					dynamicStyle.BackBrushProvider = iss.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
				}
				return true;

			// 위치 지정 상자
			case "TextBoxElement":
				dynamicStyle.Border = new Thickness(1, 1, 1, 1);

				if (IsEnabled)
				{
					dynamicStyle.ForeColor = InputComponent.StyleFactory.AdjustForeColor(scs[StyleColor.BoxText]);
					// The border switches to the hot color when the whole navigator has focus or
					// is under the mouse, not only the text box.
					dynamicStyle.BorderBrush = scs.GetBrush(this.HasFocus || this.IsHot
						? StyleColor.BoxHotBorder
						: StyleColor.BoxBorder);
					dynamicStyle.BackBrushProvider = scs.GetBrushProvider(StyleColor.BoxBackground);
				}
				else
				{
					dynamicStyle.ForeColor = scs[StyleColor.BoxDisabledText];
					dynamicStyle.BorderBrush = scs.GetBrush(StyleColor.BoxDisabledBorder);
					dynamicStyle.BackBrushProvider = scs.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				return true;

			// 표시 문자열
			case "NormalText":
				if (originalElement.IsEnabled)
				{
					dynamicStyle.ForeColor = InputComponent.StyleFactory.AdjustForeColor(scs[StyleColor.Text]);
				}
				else
				{
					dynamicStyle.ForeColor = scs[StyleColor.DisabledText];
				}
				return true;

			default:
				// Any other style name is not handled here.
				return false;
		}
	}
	#endregion

	#region 컨테이너 고유 스타일 적용
	internal override void ApplyStyle(InputPanelStyleBuilder iss)
	{
		// The style is reset before everything is rebuilt, so values set by an earlier theme do
		// not carry over.
		ResetStyle();

		StyleFactory factory = InputComponent.StyleFactory;

		// 자신과 내부 요소에 기본 스타일을 적용합니다.
		Style = factory.GetElementStyle(this, iss[XCoreStyles.TopAlignedContents]);
		this.dockPanel.Style = iss[XCoreStyles.SpreadContents];

		this.buttonPanel.Style = iss[XCoreStyles.SpreadContents];
		this.positionPanel.Style = iss[XCoreStyles.MiddleAlignedContents];

		// countLabel and positionBox do not implement INavigatorStyleable, so the as-cast skips
		// them; they get their styles further down.
		for (int i = 0; i < elements.Count; i++)
		{
			INavigatorStyleable issBtn = elements[i] as INavigatorStyleable;
			if (issBtn != null)
			{
				issBtn.ApplyStyle(iss);
			}
		}

		moveFirstImage.ApplyImageStyle(iss);
		movePreviousImage.ApplyImageStyle(iss);
		moveNextImage.ApplyImageStyle(iss);
		moveLastImage.ApplyImageStyle(iss);
		addNewImage.ApplyImageStyle(iss);
		deleteImage.ApplyImageStyle(iss);
		editImage.ApplyImageStyle(iss);
		applyImage.ApplyImageStyle(iss);
		cancelImage.ApplyImageStyle(iss);
		saveImage.ApplyImageStyle(iss);
		reloadImage.ApplyImageStyle(iss);

		// 이동 위치 입력 상자를 초기화합니다.
		Style infoStyle = factory.GetDerivedStyle(iss[XElementStyles.TextBoxElement], true);
		// Maps the WinForms alignment to the style alignment: Left becomes Near, Center becomes
		// Center, Right becomes Far.
		switch (inputAlignment)
		{
			case HorizontalAlignment.Left:
				infoStyle.HorizontalAlignment = Alignment.Near;
				break;
			case HorizontalAlignment.Center:
				infoStyle.HorizontalAlignment = Alignment.Center;
				break;
			case HorizontalAlignment.Right:
				infoStyle.HorizontalAlignment = Alignment.Far;
				break;
		}

		this.positionBox.Style = infoStyle;
		// positionBoxWidth is stored unzoomed and scaled here, so changing the zoom changes the
		// box width on the next restyle.
		this.positionBox.Width = iss.ZoomValue(this.positionBoxWidth);

		this.countLabel.Style = factory.GetDerivedStyle(iss[XCoreStyles.NormalText], false);

		// 변경된 상태를 적용합니다.
		UpdateButtonStates();
		UpdateCountLabel();
	}
	#endregion

	protected override void OnStateChanged(Element.ElementFlags oldFlags)
	{
		// The XOR is true only when the hot flag actually flipped. The positionBox check skips
		// calls that arrive before Initialize has created the children.
		if (positionBox != null &&
			IsHot ^ ((oldFlags & Element.ElementFlags.Hot) == Element.ElementFlags.Hot))
		{
			InvalidateElement();
		}
	}

	internal override void InvalidateElement()
	{
		Invalidate();
	}

	#region 이벤트 및 이벤트 발생기
	public override void OnValidating(System.ComponentModel.CancelEventArgs e)
	{
		// Unchanged text never blocks focus from leaving. Edited text that fails ValidatePosition
		// cancels validation and leaves ErrorMessage set.
		if (IsValueChanged && !ValidatePosition())
		{
			e.Cancel = true;
		}
	}

	public override void OnValidated(EventArgs e)
	{
		// Applies the edited position only after validation succeeded.
		if (IsValueChanged)
		{
			ApplyPosition();
		}
	}

	public override bool IsInputKey(Keys keyData)
	{
		// Enter and Escape are claimed as input keys only while an edit is pending, so they reach
		// OnPositionKeyDown instead of being treated as dialog keys.
		if (IsValueChanged)
		{
			if (keyData == Keys.Enter ||
				keyData == Keys.Escape)
			{
				return true;
			}
		}
		return base.IsInputKey(keyData);
	}

	public override void OnGotFocus(EventArgs e)
	{
		base.OnGotFocus(e);
		// TextBox에 포커스 이동
		positionBox.TextBox.Focus();
	}

	public override void OnMouseEnter(EventArgs e)
	{
		IsHot = true;
	}

	// 마우스 휠을 굴렸을 때 항목을 변경합니다.
	internal override bool HandleMouseWheel(MouseEventArgs e)
	{
		// 사용자가 마우스 휠을 밑으로 굴렸다면
		if (e.Delta < 0)
		{
			// 이후 항목 이동
			if (moveNextButton.Enabled)
			{
				MoveNext(Control.ModifierKeys == Keys.Shift); // Shift 키 입력 여부 파악
			}

			return true;
		}
		// 사용자가 마우스 휠을 위로 굴렸다면
		else if (e.Delta > 0)
		{
			// 이전 항목 이동
			if (movePreviousButton.Enabled)
			{
				MovePrevious(Control.ModifierKeys == Keys.Shift);
			}

			return true;
		}
		return false;
	}
	#endregion

	#region 컨테이너 고유 기능을 담은 비공개 멤버
	/// <summary>
	/// Casts the owning component; the element is constructed with an InputDataNavigator.
	/// </summary>
	private InputDataNavigator IDN
	{
		get
		{
			return (InputDataNavigator)InputComponent;
		}
	}
	#endregion

	/// <summary>
	/// All bits of inspectItem must be set. For example, a combined mask passed here is visible
	/// only if every bit in it is present.
	/// </summary>
	private bool IsItemVisible(InputNavigatorItems inspectItem)
	{
		return (visibleItems & inspectItem) == inspectItem;
	}

	/// <summary>
	/// Walks back and forward past hidden elements to the nearest visible neighbours. show is true
	/// when a visible non-separator precedes the item, and hide is true when a visible
	/// non-separator follows it. Example: itemPosition 13 (editSeparator) with edit (12) hidden
	/// reaches delete (11) and apply (14), so both are true.
	/// </summary>
	internal void GetNeighborFlags(int itemPosition, out bool show, out bool hide)
	{
		// 항목 내용의 색인번호보다 1 적은 정수는 inspectBefore이고
		// 항목 내용의 색인번호보다 1 큰 정수는 inspectAfter입니다.
		int inspectBefore = itemPosition - 1;
		int inspectAfter = itemPosition + 1;

		// inspectBefore에 해당하는 항목 내용이 숨겨져 있을 경우 inspectBefore을 1 줄입니다.
		while (inspectBefore >= 0 && !((Element)this.elements[inspectBefore]).Visible)
		{
			inspectBefore--;
		}

		// inspectAfter에 해당하는 항목 내용이 숨겨져 있을 경우 inspectAfter을 1 늘립니다.
		while (inspectAfter < this.elements.Count && !((Element)this.elements[inspectAfter]).Visible)
		{
			inspectAfter++;
		}

		show = inspectBefore >= 0 && !(this.elements[inspectBefore] is NavigatorSeparator);
		hide = inspectAfter < this.elements.Count && !(this.elements[inspectAfter] is NavigatorSeparator);
	}

	/// <summary>
	/// Indexes the tooltip array by the enum value.
	/// </summary>
	internal string GetToolTipText(InputNavigatorButton tipType)
	{
		return toolTips[(int)tipType];
	}

	internal void SetToolTipText(InputNavigatorButton tipType, string tipText)
	{
		toolTips[(int)tipType] = tipText != null ? tipText : string.Empty;
	}

	// 버튼이 활성화 상태인지 검사합니다.
	internal bool IsButtonEnabled(InputNavigatorButton tipType)
	{
		// Any value not listed falls through and reports enabled.
		switch (tipType)
		{
			case InputNavigatorButton.MoveFirst: return moveFirstButton.Enabled;
			case InputNavigatorButton.MovePrevious: return movePreviousButton.Enabled;
			case InputNavigatorButton.MoveNext: return moveNextButton.Enabled;
			case InputNavigatorButton.MoveLast: return moveLastButton.Enabled;
			case InputNavigatorButton.AddNew: return addNewButton.Enabled;
			case InputNavigatorButton.Delete: return deleteButton.Enabled;
			case InputNavigatorButton.Edit: return editButton.Enabled;
			case InputNavigatorButton.Apply: return applyButton.Enabled;
			case InputNavigatorButton.Cancel: return cancelButton.Enabled;
			case InputNavigatorButton.Save: return saveButton.Enabled;
			case InputNavigatorButton.Reload: return reloadButton.Enabled;
		}
		return true;
	}

	#region 컨테이너의 각 버튼이 가진 기능
	// 활성화 및 비활성화 상태를 설정합니다.
	internal void UpdateButtonStates()
	{
		// In design mode only the overall enabled state is copied; data-based states are not
		// computed.
		if (this.IsDesignMode)
		{
			this.Enabled = this.ElementEnabled;
			return;
		}

		CurrencyManager cm = this.IDN.CurrencyManager;

		// Without a CurrencyManager the whole bar is disabled and repainted.
		if (cm == null)
		{
			this.Enabled = false;

			// Enabled 속성에 변경이 있음을 알립니다.
			Invalidate();
			return;
		}

		// 항목 개수와 현재 항목 위치를 파악함으로써
		// 불필요하게 켜져 있는 버튼을 끕니다.
		bool isData = cm.Count > 0 && !(cm.Position < 0);
		bool pTop = isData && cm.Position == 0;
		bool pBtm = isData && cm.Position == (cm.Count - 1);
		bool readOnly = InputComponent.EffectiveReadOnly;

		this.Enabled = this.ElementEnabled;

		// The bar is focusable only when there is a current record and the position box is shown.
		this.Focusable = isData && this.positionBox.Visible;
		this.positionBox.Enabled = this.ElementEnabled && isData;
		this.positionBox.Invalidate();

		this.moveFirstButton.Enabled = !pTop && isData;
		this.movePreviousButton.Enabled = !pTop && isData;

		this.moveNextButton.Enabled = !pBtm && isData;
		this.moveLastButton.Enabled = !pBtm && isData;

		// Add, delete and edit need an IBindingList. Any other list type disables the whole edit
		// group.
		IBindingList ibnd = cm.List as IBindingList;
		if (ibnd != null)
		{
			// Adding does not require isData, so an empty list can still take a new record.
			this.addNewButton.Enabled = ibnd.AllowNew && !readOnly;
			this.deleteButton.Enabled = isData && ibnd.AllowRemove && !readOnly;

			bool canModify = isData && ibnd.AllowEdit && !readOnly;
			this.editButton.Enabled = canModify;
			this.applyButton.Enabled = canModify;
			this.cancelButton.Enabled = canModify;
		}
		else
		{
			this.addNewButton.Enabled = false;
			this.deleteButton.Enabled = false;
			this.editButton.Enabled = false;
			this.applyButton.Enabled = false;
			this.cancelButton.Enabled = false;
		}

		// Save and Reload follow only the element's enabled flag, independent of the data state.
		this.saveButton.Enabled = this.ElementEnabled;
		this.reloadButton.Enabled = this.ElementEnabled;
	}

	// 이동 위치 지정 상자에 현재 항목 위치를 표시합니다.
	internal void UpdatePositionText()
	{
		// Shows the 1-based position. A Position of -1 yields "0", and a missing CurrencyManager
		// also shows "0".
		ClearErrorMessage();
		if (this.IsDesignMode)
		{
			this.positionBox.Text = string.Empty;
		}
		else
		{
			CurrencyManager cm = this.IDN.CurrencyManager;

			// cm가 비어 있다면 0으로 초기화합니다.
			if (cm == null)
			{
				this.positionBox.Text = "0";
			}
			else
			{
				int pos = cm.Position + 1;

				this.positionBox.Text = pos.ToString();
			}
		}

		// Setting Text raised TextChanged and set IsValueChanged, so IsValueChanged is reset last to mark the box as
		// matching the data again.
		IsValueChanged = false;
	}

	// 항목 개수 표시 텍스트를 갱신합니다.
	internal void UpdateCountLabel()
	{
		// In design mode the raw format string is shown without a count.
		if (IsDesignMode)
		{
			this.countLabel.Text = this.IDN.CountLabelFormat;
			return;
		}

		CurrencyManager cm = this.IDN.CurrencyManager;

		// The count fills {0}: if the format were "/ {0}" and Count were 12, the label would read
		// "/ 12". Without a CurrencyManager the count is 0.
		this.countLabel.Text = string.Format(this.IDN.CountLabelFormat, cm != null ? cm.Count : 0);
	}
	#endregion

	// 예외 처리를 하지 않았을 때의 오류 안내 처리
	private void RaiseMovingError(InputNavigatorButton button, Exception ex)
	{
		// 오류 이벤트 발생
		InputNavigatorErrorEventArgs ee = new InputNavigatorErrorEventArgs(button, ex);
		// The error event is raised first. If no handler sets Handled, the same exception object
		// is thrown again to the caller.
		IDN.RaiseError(ee);

		// 오류가 Handled 되지 않았다면 예외를 넘김
		if (!ee.Handled)
		{
			throw ex;
		}
	}

	#region 항목 이동 및 편집
	// 첫 항목으로 이동합니다.
	internal void MoveFirst()
	{
		CurrencyManager cm = IDN.CurrencyManager;

		// Moves only when records exist; a failure from the CurrencyManager goes through
		// RaiseMovingError.
		if (cm != null && cm.Count > 0)
		{
			try
			{
				cm.Position = 0;
			}
			catch (Exception ex)
			{
				RaiseMovingError(InputNavigatorButton.MoveFirst, ex);
			}
		}
	}

	// 이전 항목으로 이동합니다.
	internal void MovePrevious(bool skips)
	{
		CurrencyManager cm = IDN.CurrencyManager;

		if (cm != null && cm.Count > 0)
		{
			// Steps back 10 when skipping and clamps at 0: Position 3 with skips gives -7, which
			// becomes 0.
			int pos = cm.Position - (skips ? 10 : 1);
			if (pos < 0)
				pos = 0;

			try
			{
				cm.Position = pos;
			}
			catch (Exception ex)
			{
				RaiseMovingError(InputNavigatorButton.MovePrevious, ex);
			}
		}
	}

	// 다음 항목으로 이동합니다.
	internal void MoveNext(bool skips)
	{
		CurrencyManager cm = IDN.CurrencyManager;

		if (cm != null && cm.Count > 0)
		{
			// Steps forward and clamps at the last index: Count 20, Position 15 with skips gives
			// 25, which becomes 19.
			int pos = cm.Position + (skips ? 10 : 1);
			if (pos >= cm.Count)
				pos = cm.Count - 1;

			try
			{
				cm.Position = pos;
			}
			catch (Exception ex)
			{
				RaiseMovingError(InputNavigatorButton.MoveNext, ex);
			}
		}
	}

	// 끝 항목으로 이동합니다.
	internal void MoveLast()
	{
		CurrencyManager cm = IDN.CurrencyManager;

		if (cm != null && cm.Count > 0)
		{
			try
			{
				cm.Position = cm.Count - 1;
			}
			catch (Exception ex)
			{
				RaiseMovingError(InputNavigatorButton.MoveLast, ex);
			}
		}
	}

	// 새 항목을 추가합니다.
	internal void AddNewRecord()
	{
		CurrencyManager cm = IDN.CurrencyManager;

		if (cm != null)
		{
			IBindingList ibnd = cm.List as IBindingList;
			// Checks AllowNew itself rather than relying on the Add button's enabled state.
			if (ibnd != null && ibnd.AllowNew)
			{
				try
				{
					cm.AddNew();
				}
				catch (Exception ex)
				{
					RaiseMovingError(InputNavigatorButton.AddNew, ex);
				}
			}
		}
	}

	// 현재 항목을 삭제합니다.
	internal void DeleteRecord()
	{
		CurrencyManager cm = IDN.CurrencyManager;

		// 항목이 있을 때만 삭제가 가능합니다.
		if (cm != null && cm.Count > 0)
		{
			IBindingList ibnd = cm.List as IBindingList;
			if (ibnd != null && ibnd.AllowRemove)
			{
				// The position is re-checked against Count before anything is removed.
				int position = cm.Position;
				if (position >= 0 && position < cm.Count)
				{
					// 해당 항목 데이터를 삭제하기 전에 삭제 여부를 판별하기 위해 이벤트를 실행합니다.
					CancelEventArgs ce = new CancelEventArgs();
					// Handlers can set Cancel to stop the deletion; the record is only removed
					// when nobody cancels.
					IDN.RaiseConfirmDelete(ce);

					if (!ce.Cancel)
					{
						try
						{
							cm.RemoveAt(position);
						}
						catch (Exception ex)
						{
							RaiseMovingError(InputNavigatorButton.Delete, ex);
						}
					}
				}
			}
		}
	}

	// 현재 항목을 편집합니다.
	internal void EditRecord()
	{
		CurrencyManager cm = IDN.CurrencyManager;

		if (cm != null && cm.Count > 0)
		{
			IBindingList ibnd = cm.List as IBindingList;
			if (ibnd != null && ibnd.AllowEdit)
			{
				int position = cm.Position;
				if (position >= 0 && position < cm.Count)
				{
					try
					{
						// Editing only raises the navigator's editing event with the current
						// index; it does not change the CurrencyManager.
						IDN.RaiseEditing(position);
					}
					catch (Exception ex)
					{
						RaiseMovingError(InputNavigatorButton.Edit, ex);
					}
				}
			}
		}
	}

	// 편집 내용을 적용합니다.
	internal void ApplyEdit()
	{
		CurrencyManager cm = IDN.CurrencyManager;

		if (cm != null)
		{
			IBindingList ibnd = cm.List as IBindingList;
			if (ibnd != null && ibnd.AllowEdit)
			{
				try
				{
					// Commits the pending edit of the current item through the CurrencyManager.
					cm.EndCurrentEdit();
				}
				catch (Exception ex)
				{
					RaiseMovingError(InputNavigatorButton.Apply, ex);
				}
			}
		}
	}

	// 편집 내용을 취소합니다.
	internal void CancelEdit()
	{
		CurrencyManager cm = IDN.CurrencyManager;

		if (cm != null)
		{
			IBindingList ibnd = cm.List as IBindingList;
			if (ibnd != null && ibnd.AllowEdit)
			{
				try
				{
					// Discards the pending edit of the current item.
					cm.CancelCurrentEdit();
				}
				catch (Exception ex)
				{
					RaiseMovingError(InputNavigatorButton.Cancel, ex);
				}
			}
		}
	}

	// 편집 내용을 적용한 뒤 데이터를 저장합니다.
	internal void SaveData()
	{
		// The pending edit is committed before the save event. If RaiseMovingError rethrows from
		// ApplyEdit, the save event is not raised.
		ApplyEdit();

		try
		{
			this.IDN.RaiseSaveData();
		}
		catch (Exception ex)
		{
			RaiseMovingError(InputNavigatorButton.Save, ex);
		}

		// Refreshes the text, which also clears IsValueChanged, only when the box is enabled.
		if (positionBox.IsEnabled)
			UpdatePositionText();
	}

	// 편집 내용을 취소한 뒤 데이터를 다시 불러옵니다.
	internal void ReloadData()
	{
		// The pending edit is discarded before the reload event, following the same pattern as
		// SaveData.
		CancelEdit();

		try
		{
			this.IDN.RaiseReloadData();
		}
		catch (Exception ex)
		{
			RaiseMovingError(InputNavigatorButton.Reload, ex);
		}

		if (positionBox.IsEnabled)
			UpdatePositionText();
	}
	#endregion

	#region 비공개 기능
	// 오류 메시지를 지웁니다.
	private void ClearErrorMessage()
	{
		// Only clears the message when an error is flagged.
		if (HasError)
			ErrorMessage = string.Empty;
	}

	// 위치 편집 내용의 데이터가 옳은지 검사합니다.
	private bool ValidatePosition()
	{
		ClearErrorMessage();

		bool isValid = true;

		CurrencyManager cm = IDN.CurrencyManager;

		// 항목이 있을 때만 검사합니다.
		if (cm != null && cm.Count > 0)
		{
			int values;
			// 텍스트 상자에 입력된 숫자가 범위 내에 들지 않았다면
			if (!int.TryParse(this.positionBox.Text, out values) || values <= 0 || values > cm.Count)
			{
				// The rejected text fills {0} of the message format, formatted with the current
				// culture.
				ErrorMessage = string.Format(CultureInfo.CurrentCulture, this.validationErrorFormat, this.positionBox.Text);
				HasError = true;
				isValid = false;
			}
		}

		return isValid;
	}

	// 지정 위치가 옳다면 해당 항목으로 이동합니다.
	private void ApplyPosition()
	{
		CurrencyManager cm = IDN.CurrencyManager;

		int values;
		// The typed number is 1-based and converted to a 0-based index; out-of-range values are
		// silently ignored here, because ValidatePosition reports them.
		if (cm != null && int.TryParse(this.positionBox.Text, out values))
		{
			values -= 1;

			if (values >= 0 && values < cm.Count)
			{
				// 이전 항목인지 다음 항목인지 인지합니다.
				bool moveBefore = values < cm.Position;

				try
				{
					// 항목을 이동합니다.
					IDN.Position = values;

					InputComponent.UpdateLayout();
				}
				// 숫자는 적합하지만 이동 실행이 실패했을 때
				catch (Exception ex)
				{
					RaiseMovingError(moveBefore ? InputNavigatorButton.MovePrevious
						: InputNavigatorButton.MoveNext,
						ex);
				}

				// 텍스트를 전부 선택합니다.
				PositionBox.SelectAll();
			}
		}
	}

	// 텍스트 표시를 항목 위치대로 되돌립니다.
	private void CancelPosition()
	{
		// Restores the current position text, which clears IsValueChanged, and then raises the
		// component's cancel-editing notification.
		UpdatePositionText();
		InputComponent.DoOnCancelEditing();

		// 텍스트를 전부 선택합니다.
		PositionBox.SelectAll();
	}
	#endregion

	#region 버튼의 기능
	// 첫 항목으로 이동 버튼
	private void OnMoveFirstClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.MoveFirst);
	}

	// 이전 항목으로 이동 버튼
	private void OnMovePreviousClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.MovePrevious);
	}

	// 다음 항목으로 이동 버튼
	private void OnMoveNextClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.MoveNext);
	}

	// 끝 항목으로 이동 버튼
	private void OnMoveLastClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.MoveLast);
	}

	// 새 항목 추가 버튼
	private void OnAddNewClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.AddNew);
	}

	// 선택된 항목 삭제 버튼
	private void OnDeleteClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.Delete);
	}

	// 항목 편집 버튼
	private void OnEditClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.Edit);
	}

	// 항목 적용 버튼
	private void OnApplyClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.Apply);
	}

	// 항목 취소 버튼
	private void OnCancelClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.Cancel);
	}

	// 저장 버튼
	private void OnSaveClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.Save);
	}

	// 다시 불러오기 버튼
	private void OnReloadClick(object sender, EventArgs e)
	{
		IDN.RaiseButtonClick(InputNavigatorButton.Reload);
	}
	#endregion

	#region 이동 위치 지정 상자 이벤트
	// 텍스트가 변경되었을 때
	private void OnPositionTextChanged(object sender, EventArgs e)
	{
		// Any text change, including one made by UpdatePositionText, marks the box as edited;
		// UpdatePositionText clears the flag again afterwards.
		IsValueChanged = true;

		InputComponent.DoOnTextChanged();
	}

	// TextBox에 키를 누르기 시작했을 때
	private void OnPositionKeyDown(object sender, KeyEventArgs e)
	{
		// The component's own key handlers run first, and setting Handled there suppresses all
		// navigation below.
		InputComponent.DoOnKeyDown(e);
		if (e.Handled)
			return;

		// Enter 키: 이동 위치 확정
		if (e.KeyData == Keys.Enter)
		{
			// Enter and Escape are always consumed, but they act only on a pending edit.
			if (IsValueChanged && ValidatePosition())
				ApplyPosition();
			e.Handled = true;
			return;
		}
		// Escape 키: 이동 위치 편집 취소
		if (e.KeyData == Keys.Escape)
		{
			if (IsValueChanged)
				CancelPosition();
			e.Handled = true;
			return;
		}

		// "윗 방향 화살표"
		if (e.KeyData == Keys.Up)
		{
			if (movePreviousButton.Enabled)
				MovePrevious(false);
		}
		// "Page Up"
		else if (e.KeyData == Keys.PageUp)
		{
			if (movePreviousButton.Enabled)
				MovePrevious(true);
		}
		// "아랫 방향 화살표"
		else if (e.KeyData == Keys.Down)
		{
			if (moveNextButton.Enabled)
				MoveNext(false);
		}
		// "Page Down"
		else if (e.KeyData == Keys.PageDown)
		{
			if (moveNextButton.Enabled)
				MoveNext(true);
		}
		// "Home"
		else if (e.KeyData == Keys.Home)
		{
			if (moveFirstButton.Enabled)
				MoveFirst();
		}
		// "End"
		else if (e.KeyData == Keys.End)
		{
			if (moveLastButton.Enabled)
				MoveLast();
		}
		else
		{
			return;
		}

		// 텍스트를 다시 선택합니다.
		positionBox.SelectAllText();
		e.Handled = true;
	}

	// TextBox에 문자 키가 입력되었을 때
	private void OnPositionKeyPress(object sender, KeyPressEventArgs e)
	{
		InputComponent.DoOnKeyPress(e);
		if (e.Handled)
			return;

		// Blocks the Enter and Escape characters so they are not passed on as text after KeyDown
		// has already acted on them.
		int ch = e.KeyChar;

		// Enter키 혹은 Escape 키가 입력되었을 경우 입력을 차단합니다.
		if (ch == 13 || ch == 27)
			e.Handled = true;
	}

	// TextBox에서 키를 뗐을 때
	private void OnPositionKeyUp(object sender, KeyEventArgs e)
	{
		InputComponent.DoOnKeyUp(e);
	}

	// TextBox가 포커스를 얻었을 때
	private void OnPositionGotFocus(object sender, EventArgs e)
	{
		// Returns early when focus is locked or captured by DoFocusCapture, before any focus state
		// is changed.
		if (IsFocusLocked || DoFocusCapture())
		{
			return;
		}

		// HasFocus guards against raising the focus notification twice.
		if (!HasFocus)
		{
			HasFocus = true;

			// 활성화 새로고침
			InvalidateElement();

			InputComponent.DoOnFocus();
		}

		// When focus comes from the keyboard, all text is selected at once. For a mouse click,
		// selection is deferred to mouse-up, so the click does not undo it.
		if (!InputUtil.IsMouseDownInControl(positionBox.TextBox))
		{
			// 상자 안의 텍스트를 모두 선택합니다.
			this.positionBox.TextBox.SelectAll();
			return;
		}

		// 마우스 키를 뗄 때 텍스트를 모두 선택합니다.
		DeferredFocusSelect = true;
	}

	// TextBox가 포커스를 잃었을 때
	private void OnPositionLostFocus(object sender, EventArgs e)
	{
		// 텍스트 선택 상태를 비웁니다.
		PositionBox.Select(0, 0);

		if (HasFocus)
		{
			HasFocus = false;

			// 활성화 새로고침
			InvalidateElement();

			InputComponent.DoOnLostFocus();
		}
	}

	// TextBox에 마우스 키를 누르기 시작했을 때
	private void OnPositionMouseDown(object sender, MouseEventArgs e)
	{
		RaisePanelMouseDown(e, PositionBox);
	}

	// TextBox에서 마우스를 이동했을 때
	private void OnPositionMouseMove(object sender, MouseEventArgs e)
	{
		RaisePanelMouseMove(e, PositionBox);
	}

	// TextBox에서 마우스 키를 뗐을 때
	private void OnPositionMouseUp(object sender, MouseEventArgs e)
	{
		// The deferred select-all happens only on a left-button release. The flag is cleared for
		// every button, so it applies to a single click at most.
		RaisePanelMouseUp(e, PositionBox);

		// 마우스 왼쪽 키가 올라갈 때 텍스트가 모두 선택됩니다.
		if (e.Button == MouseButtons.Left && DeferredFocusSelect)
		{
			this.positionBox.TextBox.SelectAll();
		}
		DeferredFocusSelect = false;
	}
	#endregion

	// 버튼 사이 간격 요소
	internal class NavigatorSeparator : RowPanel, INavigatorStyleable
	{
		/// <summary>
		/// Keeps the owner so ApplyStyle can read the ordered Elements list.
		/// </summary>
		private DataNavigatorElement owner;

		internal NavigatorSeparator(DataNavigatorElement owner)
		{
			this.owner = owner;
		}

		void INavigatorStyleable.ApplyStyle(InputPanelStyleBuilder styles)
		{
			InputStyle style = styles.CurrentStyle;
			ArrayList items = this.owner.Elements;
			// Uses the same neighbour walk as GetNeighborFlags, skipping hidden elements in both
			// directions.
			int index = items.IndexOf(this);

			int before = index - 1;
			while (before >= 0 && !((Element)items[before]).Visible)
			{
				before--;
			}

			int after = index + 1;
			while (after < items.Count && !((Element)items[after]).Visible)
			{
				after++;
			}

			// The width is non-zero only with visible elements on both sides and no separator just
			// before. Example: if countLabel (5) is hidden, countSeparator (6) finds
			// positionSeparator (4) before it and collapses to 0, so two separators never show
			// side by side.
			int width = 0;
			if (before >= 0 && after < items.Count && !(items[before] is NavigatorSeparator))
			{
				width = style.ConstSet[StyleConst.NavigatorSeparatorWidth];
			}
			// The width comes from the theme constant and the fixed height of 4 is scaled like the
			// width.
			Size = styles.ScaledSize(width, 4);
			Style = null;
		}
	}

	// 일반 버튼
	internal class NavigatorButton : ButtonElement, IToolTipElement, INavigatorStyleable
	{
		/// <summary>
		/// owner and button let the tooltip text be looked up from the navigator's array each time
		/// it is read.
		/// </summary>
		private DataNavigatorElement owner;
		private InputNavigatorButton button;

		internal NavigatorButton(DataNavigatorElement owner, InputNavigatorButton button)
		{
			this.owner = owner;
			this.button = button;
		}

		string IToolTipElement.ToolTipText
		{
			get
			{
				return this.owner.GetToolTipText(this.button);
			}
		}

		void INavigatorStyleable.ApplyStyle(InputPanelStyleBuilder styles)
		{
			Style = styles[XElementStyles.NavigatorButton];
		}

		/// <summary>
		/// Sets hot on mouse entry; UpdateStyle reads IsHot to pick the hot back brush.
		/// </summary>
		public override void OnMouseEnter(EventArgs e)
		{
			IsHot = true;
		}
	}

	// 누르고 있으면 반복되는 버튼
	internal class RepeatNavigatorButton : HotRepeatButton, IToolTipElement, INavigatorStyleable
	{
		/// <summary>
		/// The repeating variant is used for Previous and Next; their Delay and Interval are set
		/// through the navigator's properties of the same names.
		/// </summary>
		private DataNavigatorElement owner;
		private InputNavigatorButton button;

		internal RepeatNavigatorButton(DataNavigatorElement owner, InputNavigatorButton button)
		{
			this.owner = owner;
			this.button = button;
		}

		string IToolTipElement.ToolTipText
		{
			get
			{
				return this.owner.GetToolTipText(this.button);
			}
		}

		void INavigatorStyleable.ApplyStyle(InputPanelStyleBuilder styles)
		{
			Style = styles[XElementStyles.NavigatorButton];
		}
	}

	/// <summary>
	/// Lets ApplyStyle restyle separators and both button kinds in one loop over elements, skipping
	/// elements that do not implement it.
	/// </summary>
	private interface INavigatorStyleable
	{
		void ApplyStyle(InputPanelStyleBuilder styles);
	}
}
