// Stands in for the Blend SDK's SharpenEffect: a ShaderEffect that holds Amount (shader constant
// c0). It carries no compiled pixel shader; JaldaVo only creates it and sets Amount.
using System.Windows;
using System.Windows.Media.Effects;

namespace Microsoft.Expression.Media.Effects
{
    public class SharpenEffect : ShaderEffect
    {
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register("Amount", typeof(double), typeof(SharpenEffect),
            new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

        public double Amount
        {
            get { return (double)GetValue(AmountProperty); }
            set { SetValue(AmountProperty, value); }
        }
    }
}
