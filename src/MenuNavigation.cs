using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a vertical list of buttons with the arrow keys and Return. Buttons are the direct
/// children that carry a Button, collected in child order each time the object is enabled.
/// </summary>
public class MenuNavigation : MonoBehaviour
{
    [SerializeField] private Color disabledFontColor = Color.gray;
    [SerializeField] private float moveButtonVerticallyOffset = 10f;
    [SerializeField] private Color buttonBackgroundColor = Color.white;
    [SerializeField] private uint selectedButtonOnStart;
    [SerializeField] private Canvas menuCanvasReference;
    [SerializeField] private bool isMenuActive; // It needs to be active in inspector to navigate with buttons after loading main menu

    /// <summary>
    /// Index into buttons; stays within 0..Count-1 because Update only steps it when a neighbour
    /// exists.
    /// </summary>
    private int _selectedButtonIndex;
    private int _previousButtonIndex;
    private List<Button> buttons = new List<Button>();
    private AudioSource _buttonSetActiveSound;

    // bool shouldActivateSelf - because Components cannot disable themselves
    public void SetMenuActive(bool shouldActivateSelf)
    {
        // The selected button is indexed before any check, so this needs at least one button
        // collected by OnEnable.
        isMenuActive = true;
        if (shouldActivateSelf)
            gameObject.SetActive(true);
        if (!ButtonHasBackground(buttons[_selectedButtonIndex]))
            ChangeFontColorOfButton(buttons[_selectedButtonIndex], buttonBackgroundColor);
        ChangeBackgroundColorOfButton(buttons[_selectedButtonIndex], buttonBackgroundColor);
    }

    // bool shouldDeactivateSelf - because Components cannot disable themselves
    public void SetMenuInactive(bool shouldDeactivateSelf)
    {
        // Greys the current selection but leaves the index, so SetMenuActive later restores the
        // same button.
        if (!ButtonHasBackground(buttons[_selectedButtonIndex]))
            ChangeFontColorOfButton(buttons[_selectedButtonIndex], disabledFontColor);
        ChangeBackgroundColorOfButton(buttons[_selectedButtonIndex], Color.gray);
        isMenuActive = false;
        if (shouldDeactivateSelf)
            gameObject.SetActive(false);
    }

    void Awake()
    {
        // Will be overriden in the start by the last selected button from session
        _selectedButtonIndex = (int)selectedButtonOnStart;
        // Starting with previous equal to selected makes the first SelectButton paint the same
        // button twice, leaving it highlighted, and raise it by the offset like any selection.
        _previousButtonIndex = _selectedButtonIndex;
    }

    void Start()
    {
        // Runs after OnEnable has filled the list; if selectedButtonOnStart is not below the
        // button count this indexes out of range.
        SelectButton();
    }

    void OnEnable()
    {
        // Rebuilt on every enable so children added or removed while disabled are picked up
        // without duplicates.
        buttons.Clear();
        _buttonSetActiveSound = GetComponent<AudioSource>();

        foreach (Transform child in transform)
        {
            Button btn = child.GetComponent<Button>();
            if (btn != null)
            {
                buttons.Add(btn);
            }
        }
        
        PlaySound();
    }

    void Update()
    {
        // We check this, because for some reason there can be a case when the update function gets called when the Slider for volume is enabled and disabled at the start
        if (!menuCanvasReference.enabled || !isMenuActive) return;
        
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            if (_selectedButtonIndex > 0)
            {
                _previousButtonIndex = _selectedButtonIndex;
                _selectedButtonIndex--;
                SelectButton();
            }
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (_selectedButtonIndex < buttons.Count - 1)
            {
                _previousButtonIndex = _selectedButtonIndex;
                _selectedButtonIndex++;
                SelectButton();
            }
        }

        // Checked separately from the arrows, so an arrow and Return in the same frame move first
        // and then click the new selection.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            buttons[_selectedButtonIndex].onClick.Invoke();
        }
    }
    
    void SelectButton()
    {
        // Buttons without an Image show selection by text colour and a vertical shift; buttons
        // with an Image show it by background colour only.
        if (!ButtonHasBackground(buttons[_previousButtonIndex]))
            ChangeFontColorOfButton(buttons[_previousButtonIndex], disabledFontColor);
        
        if (!ButtonHasBackground(buttons[_selectedButtonIndex]))
            ChangeFontColorOfButton(buttons[_selectedButtonIndex], buttonBackgroundColor);
        
        ChangeBackgroundColorOfButton(buttons[_previousButtonIndex], Color.gray);
        ChangeBackgroundColorOfButton(buttons[_selectedButtonIndex], buttonBackgroundColor);

        // The previous button is moved down before the selected one is moved up, so each button is
        // raised at most one offset at a time.
        if (_previousButtonIndex != _selectedButtonIndex && !ButtonHasBackground(buttons[_previousButtonIndex]))
            MoveButtonVertically(buttons[_previousButtonIndex], -moveButtonVerticallyOffset);
        
        if (!ButtonHasBackground(buttons[_selectedButtonIndex]))
            MoveButtonVertically(buttons[_selectedButtonIndex], moveButtonVerticallyOffset);
        
        PlaySound();
    }
    
    bool ButtonHasBackground(Button button)
    {
        return button.GetComponent<Image>() != null;
    }
    
    void ChangeFontColorOfButton(Button button, Color color)
    {
        // Assumes a TextMeshProUGUI somewhere under the button; without one this throws.
        TextMeshProUGUI buttonText = button.GetComponentInChildren<TextMeshProUGUI>();
        buttonText.color = color;
    }
    
    void ChangeBackgroundColorOfButton(Button button, Color color)
    {
        Image buttonImage = button.GetComponent<Image>();
        if (buttonImage != null)
        {
            buttonImage.color = color;
        }
    }
    
    void MoveButtonVertically(Button button, float offset)
    {
        RectTransform buttonRectTransform = button.GetComponent<RectTransform>();
        buttonRectTransform.anchoredPosition = new Vector2(buttonRectTransform.anchoredPosition.x, buttonRectTransform.anchoredPosition.y + offset);
    }

    private void PlaySound()
    {
        // Needs an AudioSource on the same object; OnEnable also plays it, so enabling the menu
        // makes a sound.
        _buttonSetActiveSound.Play();
    }
}
