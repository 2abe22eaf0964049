using System.Collections.Generic;
using Xamarin.Forms;

namespace ElteNex.TransactionControls
{
	// Shows one of its panels: a swipe left shows the next, a swipe right the previous.
	public class CBStackPanelHolder : ContentView
	{
		List<View> panels;
		public List<View> Panels { get => panels; set { panels = value; Show(0); } }
		int panelIndex;

		public void SwipedLeft() => Show(panelIndex + 1);
		public void SwipedRight() => Show(panelIndex - 1);

		void Show(int index)
		{
			if (panels == null || index < 0 || index >= panels.Count) return;
			panelIndex = index;
			Content = panels[index];
		}
	}
}
