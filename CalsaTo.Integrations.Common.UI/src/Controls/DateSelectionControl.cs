/*
 * Wraps a DateTimePicker and a Clear button so a date can be left blank, which the picker alone
 * cannot show. A choice in the picker goes through SelectedDateTimeUtc, which trims it to a
 * UTC-marked date, raises PropertyChanged and calls Set to redraw the picker. A blank field is a
 * Custom format with a single-space pattern. Initialize stores services once per instance, and
 * Dispose logs with the stored logger.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls;

public partial class DateSelectionControl : UserControl, INotifyPropertyChanged
{
    private readonly Guid correlationId = Guid.NewGuid();
    private DateTime? _dateTime;
    private IBimApiService? bimApiService;
    private Logging.IApplicationLoggingService? applicationLoggingService;
    private IAppSettings? appSettings;
    private bool Initialized;

    public DateSelectionControl()
    {
        InitializeComponent();
        buttonClear.FlatStyle = FlatStyle.Flat;
        buttonClear.FlatAppearance.BorderSize = 0;
        dateTimePicker.CloseUp += DateTimePicker_CloseUp;

        // The control starts blank, matching a null SelectedDateTimeUtc.
        Clear();
    }

    /// <summary>
    /// Gets or sets the selected date in UTC.
    /// </summary>
    public DateTime? SelectedDateTimeUtc
    {
        get { return _dateTime; }
        set
        {
            // Only the date part is kept and marked Utc, with no time-zone conversion: a picked
            // 15:30 local time becomes midnight of that same day.
            _dateTime = value is null ? null : DateTime.SpecifyKind(value.Value.Date, DateTimeKind.Utc);
            OnPropertyChanged(nameof(SelectedDateTimeUtc));

            Set();
        }
    }

    public string? GetDateString()
    {
        // Round-trip format; since Kind is Utc, the text ends in Z. Null when no date is set.
        return _dateTime?.ToString("o");
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void DateTimePicker_ValueChanged(object sender, EventArgs e)
    {
        // Leave the blank display before storing, so the chosen date becomes visible.
        dateTimePicker.Format = DateTimePickerFormat.Long;

        SelectedDateTimeUtc = dateTimePicker.Value;
    }

    private void DateTimePicker_CloseUp(object? sender, EventArgs e)
    {
        // Picking the day the picker already holds raises no ValueChanged, so a blank field takes it here.
        if (dateTimePicker.Format == DateTimePickerFormat.Custom)
        {
            DateTimePicker_ValueChanged(dateTimePicker, e);
        }
    }

    /// <summary>
    /// Initializes the control with the specified BIM API client service.
    /// The correlationId does not change, this allows to subscribe to and unsubscribe from events
    /// by the control consumer.
    /// </summary>
    public void Initialize(IBimApiService bimApiService,
                           Logging.IApplicationLoggingService applicationLoggingService,
                           IAppSettings appSettings)
    {
        // Later calls keep the first services and only log through the logger passed in.
        if (Initialized)
        {
            applicationLoggingService.LogDebug($"{GetType().FullName} Initialize called more than once {correlationId}");
            return;
        }

        applicationLoggingService.LogDebug($"Initialized {GetType().FullName} {correlationId}");

        Initialized = true;
        this.bimApiService = bimApiService;
        this.applicationLoggingService = applicationLoggingService;
        this.appSettings = appSettings;
    }

    private void ButtonClear_Click(object sender, EventArgs e)
    {
        Clear();
        SelectedDateTimeUtc = null;
    }

    private void Clear()
    {
        dateTimePicker.Format = DateTimePickerFormat.Custom;
        // A single space makes the field look empty, though the picker still holds a Value.
        dateTimePicker.CustomFormat = " ";
    }

    private void Set()
    {
        if (_dateTime.HasValue)
        {
            dateTimePicker.Format = DateTimePickerFormat.Long;
            dateTimePicker.Value = _dateTime.Value;
        }
        else
        {
            Clear();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
        // Runs only if Initialize stored a logger.
        applicationLoggingService?.LogDebug($"Disposed {GetType().FullName} {correlationId}");
    }
}
