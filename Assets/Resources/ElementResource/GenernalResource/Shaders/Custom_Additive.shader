Shader "Custom/Additive" {}
