using System.Collections.Generic;
using Xamarin.Forms;

namespace ElteNex.TransactionControls
{
	// Shows one of its panels: a swipe left shows the next, a swipe right the previous.
	public class CBStackPanelHolder : ContentView
	{
		List<View> panels;
		public List<View> Panels { get => panels; set { panels = value; Show(0); } }
		public int PanelIndex { get; private set; }

		public void SwipedLeft() => Show(PanelIndex + 1);
		public void SwipedRight() => Show(PanelIndex - 1);

		void Show(int index)
		{
			if (panels == null || index < 0 || index >= panels.Count) return;
			PanelIndex = index;
			Content = panels[index];
		}
	}
}
