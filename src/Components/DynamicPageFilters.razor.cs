/*
 * Shows the search box and grid filters of a dynamic page, and hands searches, filter applies and
 * foreign-key lookups to the parent through event callbacks. Each typed getter and setter converts
 * a filter's string Value through DynamicUiHelper and writes it back onto the shared filter
 * object. Date and boolean changes apply filters at once, while the other setters only store the
 * value until Enter is pressed. Filters tied to parent entities or foreign-key filters are left
 * out of the visible list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazorise;
using Blazorise.Components;
using DynamicEntityExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Volo.Abp.BlazoriseUI.Components;
using Volo.Abp.LowCode.Blazor.Helpers;
using Volo.Abp.LowCode.Blazor.LowCode;

namespace Volo.Abp.LowCode.Blazor.Components
{
	public partial class DynamicPageFilters : LowCodeComponentBase
	{
		/// <summary>
		/// Setters change these filter objects in place, so the parent sees every edit without a
		/// copy being returned.
		/// </summary>
		[Parameter]
		public List<DynamicPageGridFilter> Filters { get; set; } = new List<DynamicPageGridFilter>();

		[Parameter]
		public string? SearchText { get; set; }

		[Parameter]
		public EventCallback<string?> SearchTextChanged { get; set; }

		[Parameter]
		public EventCallback OnSearch { get; set; }

		[Parameter]
		public EventCallback OnFiltersApplied { get; set; }

		/// <summary>
		/// Each key is mapped to a foreign-key field name in GetVisibleFilters, and a filter with
		/// that name is hidden.
		/// </summary>
		[Parameter]
		public Dictionary<string, Guid> ParentEntities { get; set; } = new();

		/// <summary>
		/// A filter whose Name matches a key here is hidden, because it is handled apart from the
		/// general filter list.
		/// </summary>
		[Parameter]
		public Dictionary<string, Guid> ForeignKeyFilters { get; set; } = new();

		[Parameter]
		public EventCallback<(string filterName, string searchValue)> OnForeignKeyFilterSearch { get; set; }

		[Parameter]
		public Dictionary<string, List<Abp.NameValue>> ForeignKeyFilterItems { get; set; } = new();

		protected bool ShowAdvancedFilters { get; set; }

		protected async Task OnSearchClickedAsync()
		{
			await OnSearch.InvokeAsync().ConfigureAwait(false);
		}

		protected async Task OnFiltersAppliedAsync()
		{
			await OnFiltersApplied.InvokeAsync().ConfigureAwait(false);
		}

		protected void OnAdvancedFilterToggle()
		{
			ShowAdvancedFilters = !ShowAdvancedFilters;
		}

		protected string GetFilterLabel(string filterName)
		{
			return DynamicUiHelper.GetFilterLabel(filterName);
		}

		protected async Task HandleEnterKeyAsync(KeyboardEventArgs e)
		{
			// All other keys are ignored, so typing into a numeric field only stores the value
			// until Enter is pressed.
			if (e.Key == "Enter")
			{
				await OnFiltersAppliedAsync().ConfigureAwait(false);
			}
		}

		/// <summary>
		/// The struct constraint allows a nullable result, so an unset filter can come back as
		/// null.
		/// </summary>
		protected T? GetValue<T>(DynamicPageGridFilter filter) where T : struct
		{
			return DynamicUiHelper.ParseValue<T>(filter.Value);
		}

		protected void SetValue<T>(DynamicPageGridFilter filter, T? value) where T : struct
		{
			filter.Value = DynamicUiHelper.FormatValue(value);
		}

		protected int? GetInteger(DynamicPageGridFilter filter)
		{
			return GetValue<int>(filter);
		}

		protected void SetInteger(DynamicPageGridFilter filter, int? value)
		{
			SetValue(filter, value);
		}

		protected long? GetLong(DynamicPageGridFilter filter)
		{
			return GetValue<long>(filter);
		}

		protected void SetLong(DynamicPageGridFilter filter, long? value)
		{
			SetValue(filter, value);
		}

		protected decimal? GetDecimal(DynamicPageGridFilter filter)
		{
			return GetValue<decimal>(filter);
		}

		protected void SetDecimal(DynamicPageGridFilter filter, decimal? value)
		{
			SetValue(filter, value);
		}

		protected DateTime? GetDate(DynamicPageGridFilter filter)
		{
			return GetValue<DateTime>(filter);
		}

		protected async Task SetDateAsync(DynamicPageGridFilter filter, DateTime? value)
		{
			// Dates go through FormatDate rather than the generic FormatValue, and the filters are
			// applied straight away.
			filter.Value = DynamicUiHelper.FormatDate(value);
			await OnFiltersAppliedAsync().ConfigureAwait(false);
		}

		protected async Task SetBooleanAsync(DynamicPageGridFilter filter, bool? value)
		{
			SetValue(filter, value);
			await OnFiltersAppliedAsync().ConfigureAwait(false);
		}

		protected bool? GetBoolean(DynamicPageGridFilter filter)
		{
			return GetValue<bool>(filter);
		}

		protected List<Abp.NameValue> GetForeignKeyItems(string filterName)
		{
			// A filter with no loaded items gets a new empty list, so the autocomplete always has
			// a list to bind to.
			if (!ForeignKeyFilterItems.TryGetValue(filterName, out var items))
			{
				return new List<Abp.NameValue>();
			}

			return items;
		}

		protected async Task OnForeignKeyFilterReadData(string filterName, AutocompleteReadDataEventArgs e)
		{
			// Reads that were already cancelled are skipped, and a null search text is sent as an
			// empty string.
			if (!e.CancellationToken.IsCancellationRequested)
			{
				if (OnForeignKeyFilterSearch.HasDelegate)
				{
					await OnForeignKeyFilterSearch.InvokeAsync((filterName, e.SearchValue ?? string.Empty)).ConfigureAwait(false);
				}
			}
		}

		protected IEnumerable<DynamicPageGridFilter> GetVisibleFilters()
		{
			var parentFieldNames = ParentEntities.Keys.Select(x => ExpandoObjectExtensions.GetForeignKeyName(x)).ToHashSet();
			var fkFilterFields = ForeignKeyFilters.Keys.ToHashSet();
			// A filter is kept only when its Name is in neither set.
			return Filters.Where(f => !parentFieldNames.Contains(f.Name) && !fkFilterFields.Contains(f.Name));
		}
	}
}
